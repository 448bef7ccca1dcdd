using System;

namespace Common.Model
{
    /// <summary>
    /// A promotion on an item that another item, a group of items or a spent amount triggers.
    /// </summary>
    [Serializable]
    public class SellPromoTriggerModel
    {
        public long ItemId { get; set; }
        public double DiscountPrice { get; set; }
        public int TriggerQuantity { get; set; }
        public double TriggerValue { get; set; }
        public long? TriggerItemId { get; set; }
        public long SellPromoID { get; set; }
        public long? TriggerGroupId { get; set; }
        public long?[] GroupItemIDs { get; set; }
    }
}
