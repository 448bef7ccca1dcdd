namespace DbCashManager
{
    /// <summary>What the drawer holds (one row, ID 0); Last* are ticks with a text copy.</summary>
    public partial class CashContent
    {
        public long ID { get; set; }
        public double Cash { get; set; }
        public double Pos { get; set; }
        public double Ticket { get; set; }
        public double Coupon { get; set; }
        public double Credit { get; set; }
        public double Fidelity { get; set; }
        /// <summary>
        /// Stored, not computed here: changing one amount leaves Total as it was.
        /// </summary>
        public double Total { get; set; }
        /// <summary>
        /// Each tick value has a text twin, so update both together or they disagree.
        /// </summary>
        public long LastOperation { get; set; }
        public string LastOperationDate { get; set; }
        public long LastVariation { get; set; }
        public string LastVariationDate { get; set; }
        public long LastReset { get; set; }
        public string LastResetDate { get; set; }
    }
}
