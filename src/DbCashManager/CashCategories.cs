namespace DbCashManager
{
    /// <summary>A category of the till's catalogue.</summary>
    public partial class CashCategories
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public int? CashOrder { get; set; }
        public string Color { get; set; }
        public string ImagePath { get; set; }
        /// <summary>
        /// May be null, and the VAT navigation is then null too.
        /// </summary>
        public long? VatID { get; set; }

        public virtual VAT VAT { get; set; }
    }
}
