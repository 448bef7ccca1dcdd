namespace DbCashManager
{
    /// <summary>A VAT rate.</summary>
    public partial class VAT
    {
        public long ID { get; set; }
        public string VatCode { get; set; }
        /// <summary>
        /// A double; DocumentLines and GetItemForSell_Result keep their own VatValue.
        /// </summary>
        public double VatValue { get; set; }
    }
}
