// Stand-in for the answer of the GdoPay payment service (E_Payments) to a payment.
namespace E_Payments
{
    public class GdoPayResult
    {
        /// <summary>"Approved" or "Confirmed" for a payment that went through.</summary>
        public string state { get; set; }
        public double? amount { get; set; }
        /// <summary>The receipt lines of the payment.</summary>
        public string printData { get; set; }
    }
}
