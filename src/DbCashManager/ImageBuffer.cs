namespace DbCashManager
{
    /// <summary>An image received from the server, waiting to be written to the Image folder.</summary>
    public partial class ImageBuffer
    {
        public long ID { get; set; }
        public string ImageName { get; set; }
        public byte[] ImageSource { get; set; }
    }
}
