namespace DbCashManager
{
    /// <summary>A price list; customers and loyalty cards may have their own.</summary>
    public partial class PriceGroups
    {
        public long ID { get; set; }
        public string PriceGroup { get; set; }
        public bool Blocked { get; set; }
        public bool CanDiscount { get; set; }
        public bool CanPromo { get; set; }
        public int Currency { get; set; }
        public double MaxDiscountPercent { get; set; }
        public double CardDiscountPercent { get; set; }
    }
}
