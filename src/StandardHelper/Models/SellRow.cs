using System;

namespace StandardHelper.Models
{
    /// <summary>A line of the receipt as the printer prints it.</summary>
    public class SellRow
    {
        public string Description { get; set; }
        /// <summary>Department of the fiscal printer, chosen by the VAT rate.</summary>
        public int Department { get; set; }
        public int Quantity { get; set; }
        public double Price { get; set; }
        public double Discount { get; set; }
        public double Increments { get; set; }
        public bool Free { get; set; }
        public bool Return { get; set; }
        public string ReturnedTicketNo { get; set; }
        public DateTime? ReturnedTicketDateTime { get; set; }
    }
}
