namespace DbCashManager
{
    /// <summary>A department of the fiscal printer.</summary>
    public partial class Departments
    {
        public long ID { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// The printer's department number; ID is the row key.
        /// </summary>
        public int DepartmentId { get; set; }
        public bool? EnabledTicket { get; set; }
        public bool? EnabledTicketDiscount { get; set; }
    }
}
