namespace DbCashManager
{
    /// <summary>A last-call price printed on a label under its code.</summary>
    public partial class SellPromoLastCall
    {
        public long ID { get; set; }
        public long ID_Item { get; set; }
        public string Code { get; set; }
        public double PriceDiscount { get; set; }
    }
}
