namespace DbManager.DbOperatons
{
    /// <summary>A line of a document of the central database; dates are ticks, LineType the DocLineType number.</summary>
    public class DocumentLines
    {
        public long ID { get; set; }
        public long DocumentId { get; set; }
        public int LineType { get; set; }
        public long? ItemId { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
        public double PriceUnit { get; set; }
        public double VatValue { get; set; }
        public double TotalDiscount { get; set; }
        public double TotalLine { get; set; }
        public double TotalLineNoVat { get; set; }
        public string Info { get; set; }
        public string TicketNo { get; set; }
        /// <summary>The date of the receipt the line comes from.</summary>
        public long? DateTimeTicket { get; set; }
        public long? CustomerID { get; set; }
        public bool Closed { get; set; }
        public bool Confirmed { get; set; }
        public long CreationDate { get; set; }
        public string CreatedBy { get; set; }
        public long UpdateDate { get; set; }
        public string UpdateBy { get; set; }
    }
}
