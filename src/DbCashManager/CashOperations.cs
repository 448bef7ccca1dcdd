namespace DbCashManager
{
    /// <summary>A recorded cash operation; OperationType is a CashOperationType.</summary>
    public partial class CashOperations
    {
        public long ID { get; set; }
        /// <summary>
        /// Ticks in a long, like the dates of the other tables.
        /// </summary>
        public long CreationDate { get; set; }
        public int OperationType { get; set; }
        public string Operator { get; set; }
        public string AdditionalInfo { get; set; }
        public double CashVariation { get; set; }
        public double PosVariation { get; set; }
        public double TicketVariation { get; set; }
        public double CouponVariation { get; set; }
        public double CreditVariation { get; set; }
        public double FidelityVariation { get; set; }
        /// <summary>
        /// Stored apart from the other variations; nothing here sums them into it.
        /// </summary>
        public double TotalVariation { get; set; }
    }
}
