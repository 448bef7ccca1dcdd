namespace Common.Model
{
    /// <summary>The bill being sold, with its customer and loyalty card.</summary>
    public class DocumentsModel : Models
    {
        public CustomerModel Customer { get; set; }
        public string FidelityCode { get; set; }
    }
}
