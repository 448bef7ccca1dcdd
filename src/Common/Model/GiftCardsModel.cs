using System;

namespace Common.Model
{
    /// <summary>A gift card of the loyalty service.</summary>
    public class GiftCardsModel
    {
        public string CardCode { get; set; }
        public long? CustomerID { get; set; }
        public double Amount { get; set; }
        public double Spent { get; set; }
        public bool Closed { get; set; }
        public bool Expired { get; set; }
        public DateTime? ValidityFrom { get; set; }
        public DateTime? ValidityTo { get; set; }

        /// <summary>What is left to spend.</summary>
        public double Residual
        {
            get
            {
                // Rounded to two decimals to hide double drift: Amount 0.3 and Spent 0.1 give 0.2,
                // not 0.19999999999999998. Overspending stays negative.
                return Math.Round(Amount - Spent, 2);
            }
        }
    }
}
