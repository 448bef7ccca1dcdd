namespace DbCashManager
{
    /// <summary>Price of an item in a price group.</summary>
    public partial class PriceTable
    {
        public long ID { get; set; }
        public long ItemID { get; set; }
        public long PriceGroupID { get; set; }
        public double Price { get; set; }
    }
}
