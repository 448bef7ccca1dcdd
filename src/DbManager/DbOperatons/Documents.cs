namespace DbManager.DbOperatons
{
    /// <summary>A document of the central database (an invoice, ...); dates are ticks, Type the DocumentType number.</summary>
    public class Documents
    {
        /// <summary>
        /// Shares its name with DbCashManager.Documents, so qualify the namespace where both are in
        /// scope.
        /// </summary>
        public long ID { get; set; }
        public string Code { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// Not nullable here, unlike DocumentsFilter.NumerationID.
        /// </summary>
        public long NumerationID { get; set; }
        public long Date { get; set; }
        public long CreationDate { get; set; }
        public string CreatedBy { get; set; }
        public long UpdateDate { get; set; }
        public string UpdateBy { get; set; }
        public bool Closed { get; set; }
        public long? CustomerId { get; set; }
        public long? WarehouseId { get; set; }
        public long? PaymentType { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// TicketForInvoice and TotalTicketInvoice have no columns in the till's Documents.
        /// </summary>
        public bool TicketForInvoice { get; set; }
        public double? TotalTicketInvoice { get; set; }
        /// <summary>
        /// Totals are stored as given; nothing here recomputes them.
        /// </summary>
        public double Total { get; set; }
        public double TotalNoVat { get; set; }
        public int TotalRow { get; set; }
        public int TotalItems { get; set; }
        public int? TotalPoint { get; set; }
        public double TotalDiscount { get; set; }
        public double? TotalDiscountRow { get; set; }
        public double? TotalDiscountHeader { get; set; }
        public double? TotalToPaid { get; set; }
        /// <summary>
        /// There are no Paied flags or ticket details here, unlike the till's Documents.
        /// </summary>
        public double? PaymentCash { get; set; }
        public double? PaymentPos { get; set; }
        public double? PaymentTicket { get; set; }
        public double? PaymentCoupon { get; set; }
        public double? PaymentFidelity { get; set; }
        public double? Credits { get; set; }
        public double? Quotations { get; set; }
        public double? CashIn { get; set; }
        public double? CashOut { get; set; }
        public bool? Reverted { get; set; }
    }
}
