namespace DbCashManager
{
    /// <summary>The offer a promotion makes on one item.</summary>
    public partial class SellPromoLines
    {
        public long ID { get; set; }
        /// <summary>
        /// Key of the SellPromo navigation; ID_Item names the item.
        /// </summary>
        public long ID_SellPromo { get; set; }
        public long ID_Item { get; set; }
        /// <summary>
        /// May be null, while Take and Buy always hold a number.
        /// </summary>
        public double? PricePromo { get; set; }
        public int Take { get; set; }
        public int Buy { get; set; }
        public bool OnlyOne { get; set; }
        public int ExtraPoint { get; set; }
        public double MaxQuantityPromo { get; set; }

        public virtual SellPromo SellPromo { get; set; }
    }
}
