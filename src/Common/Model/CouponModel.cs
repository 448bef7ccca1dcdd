using System;

namespace Common.Model
{
    /// <summary>A coupon read at the till.</summary>
    public class CouponModel
    {
        public string Code { get; set; }
        public double Value { get; set; }
        public double ValueRemaining { get; set; }
        /// <summary>Lowest bill total the coupon can be used on.</summary>
        public double MinTotal { get; set; }
        public bool Consumed { get; set; }
        public bool Expired { get; set; }
        public DateTime? ValidityFrom { get; set; }
        public DateTime? ValidityTo { get; set; }
    }
}
