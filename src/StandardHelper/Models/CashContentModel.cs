using System;

namespace StandardHelper.Models
{
    /// <summary>What the drawer holds, by kind of payment.</summary>
    public class CashContentModel
    {
        public long ID { get; set; }
        public double Cash { get; set; }
        public double Pos { get; set; }
        public double Ticket { get; set; }
        public double Coupon { get; set; }
        public double Credit { get; set; }
        public double Fidelity { get; set; }
        /// <summary>
        /// Set on its own; nothing here keeps it equal to the sum of the amounts above.
        /// </summary>
        public double Total { get; set; }
        public DateTime LastOperation { get; set; }
        public DateTime LastVariation { get; set; }
        public DateTime LastReset { get; set; }
    }
}
