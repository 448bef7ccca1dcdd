namespace DbCashManager
{
    /// <summary>One value of an item variant, such as a size or a colour.</summary>
    public partial class ItemVariantLine
    {
        public long ID { get; set; }
        public long ItemVariantID { get; set; }
        public string Description { get; set; }
        public string VariantCode { get; set; }
    }
}
