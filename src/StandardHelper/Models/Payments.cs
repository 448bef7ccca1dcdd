using System;

namespace StandardHelper.Models
{
    /// <summary>How a receipt is paid, with the texts and settings for printing it.</summary>
    public class Payments
    {
        public double Total { get; set; }
        public double TotalCash { get; set; }
        public double TotalCard { get; set; }
        public double TotalCheck { get; set; }
        public double TotalCoupon { get; set; }
        public double TotalTicket { get; set; }
        public double TotalFidelity { get; set; }
        public double TotalCredit { get; set; }
        public double TotalDiscount { get; set; }
        public double TotalIncrements { get; set; }
        /// <summary>Rounding of the total.</summary>
        public double Arr { get; set; }
        /// <summary>Change given back.</summary>
        public double Rest { get; set; }
        /// <summary>Values of the meal vouchers taken.</summary>
        public double[] Tickets { get; set; }
        public string LotteryCode { get; set; }

        /// <summary>All that the customer has handed over, in every kind of payment.</summary>
        public double TotalCollected
        {
            get
            {
                return Math.Round(TotalCash + TotalCard + TotalCheck + TotalCoupon + TotalTicket + TotalFidelity + TotalCredit, 2);
            }
        }

        /// <summary>
        /// The cash the till keeps once the change is given back: the total less every other kind
        /// of payment, so it needs no Rest (a receipt read back for its void has none).
        /// </summary>
        public double TotalCalc
        {
            get
            {
                return Math.Round(Total - TotalCard - TotalCheck - TotalCoupon - TotalTicket - TotalFidelity - TotalCredit, 2);
            }
        }

        /// <summary>The part of the total paid now, without what is left on credit.</summary>
        public double TotalToPay
        {
            get
            {
                return Math.Round(Total - TotalCredit, 2);
            }
        }

        public string[] EndStrings { get; set; }
        /// <summary>Lines of the POS terminal's receipt.</summary>
        public string[] PosPayment { get; set; }
        public bool PrintBarcode { get; set; }
        public bool SeeUnitPrice { get; set; }
    }
}
