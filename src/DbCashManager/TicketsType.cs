namespace DbCashManager
{
    /// <summary>A kind of meal voucher.</summary>
    public partial class TicketsType
    {
        public long ID { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable: a type may have no fixed value per ticket.
        /// </summary>
        public double? ValueForTicket { get; set; }
    }
}
