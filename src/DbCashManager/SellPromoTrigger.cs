namespace DbCashManager
{
    /// <summary>A promotion price on an item, triggered by another item, a group or a spent amount.</summary>
    public partial class SellPromoTrigger
    {
        public long ID { get; set; }
        public long ID_SellPromo { get; set; }
        public long ID_Item { get; set; }
        public double DiscountPrice { get; set; }
        public int? Quantity { get; set; }
        public double? TriggerValue { get; set; }
        public long? TriggerItemID { get; set; }
        public long? TriggerGroupID { get; set; }

        public virtual SellPromo SellPromo { get; set; }
    }
}
