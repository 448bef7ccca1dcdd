// Stand-in for the automatic cash machine library (AutomaticCashManager): what every machine
// does for a cash payment.
using System;
using System.Threading.Tasks;

namespace AutomaticCashManager
{
    public interface IAutomaticCash
    {
        event UpdatePayment UpdatePaymentEvent;
        event Action<Exception> ErrorResultEvent;

        bool CanceledPayment { get; set; }

        void Init();
        Task<PaymentResult> Payment(double amount);
        void CancelPayment();
    }
}
