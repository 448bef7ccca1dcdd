namespace DbCashManager
{
    /// <summary>
    /// An item found by GetItemForSell, with its price in one price group and the promotion
    /// active on it. Enums are their numbers.
    /// </summary>
    public partial class GetItemForSell_Result
    {
        public long ID { get; set; }
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public int UM { get; set; }
        public long VatId { get; set; }
        public double VatValue { get; set; }
        public long? CashCategory { get; set; }
        public int? CashCategoryOrder { get; set; }
        public long? DepartmentID { get; set; }
        public int State { get; set; }
        public int Type { get; set; }
        public int SellType { get; set; }
        public long? Variant1 { get; set; }
        public long? Variant2 { get; set; }
        /// <summary>
        /// Price group of DefaultPrice and PricePromo.
        /// </summary>
        public long PriceGroupID { get; set; }
        public double DefaultPrice { get; set; }
        public bool Promo { get; set; }
        /// <summary>
        /// Nullable, unlike the other promotion columns.
        /// </summary>
        public double? PricePromo { get; set; }
        /// <summary>
        /// Take, Buy, OnlyOne, ExtraPoint and MaxQuantityPromo are not nullable, so a row without a
        /// promotion still carries values for them.
        /// </summary>
        public int Take { get; set; }
        public int Buy { get; set; }
        public bool OnlyOne { get; set; }
        public int ExtraPoint { get; set; }
        public double MaxQuantityPromo { get; set; }
        /// <summary>
        /// The Cash conditions are nullable, and null differs from 0.
        /// </summary>
        public int? CashOnlyFidelity { get; set; }
        public int? CashFromAge { get; set; }
        public int? CashToAge { get; set; }
        public int? CashGender { get; set; }
        public int? CashMinPoint { get; set; }
        public string CashValidityPeriods { get; set; }
    }
}
