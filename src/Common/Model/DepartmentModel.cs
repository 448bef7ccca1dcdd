namespace Common.Model
{
    public class DepartmentModel : Models
    {
        public string Department { get; set; }
        /// <summary>Department number on the fiscal printer.</summary>
        public int DepartmentID { get; set; }
        /// <summary>
        /// Departments stores both flags as bool?, and a null there has no direct value here.
        /// </summary>
        public bool EnabledTicket { get; set; }
        public bool EnabledTicketDiscount { get; set; }
    }
}
