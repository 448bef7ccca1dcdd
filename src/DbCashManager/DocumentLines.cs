namespace DbCashManager
{
    /// <summary>A line of a bill.</summary>
    public partial class DocumentLines
    {
        public long ID { get; set; }
        /// <summary>
        /// Key of the parent row; Documents is its navigation.
        /// </summary>
        public long DocumentId { get; set; }
        public int LineType { get; set; }
        /// <summary>
        /// May be null, and then Items is null too.
        /// </summary>
        public long? ItemId { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
        public double PriceUnit { get; set; }
        public double? DiscountPrice { get; set; }
        public long PriceGroupID { get; set; }
        public double VatValue { get; set; }
        /// <summary>
        /// Stored totals: changing Quantity or PriceUnit does not update them here.
        /// </summary>
        public double TotalDiscount { get; set; }
        public double TotalLine { get; set; }
        public double TotalLineNoVat { get; set; }
        public int? ExtraPoint { get; set; }
        public string Info { get; set; }
        public long? DepartmentId { get; set; }
        public long? Variant1 { get; set; }
        public long? Variant2 { get; set; }
        public long? ReturnedOfLineID { get; set; }
        /// <summary>
        /// ReturnedQuantity and Returned are nullable, and null differs from 0 and false.
        /// </summary>
        public double? ReturnedQuantity { get; set; }
        public bool? Returned { get; set; }
        public string Coupons { get; set; }
        public string TicketNo { get; set; }
        public bool Closed { get; set; }
        public double? CashIn { get; set; }
        public double? CashOut { get; set; }

        public virtual Documents Documents { get; set; }
        public virtual Items Items { get; set; }
    }
}
