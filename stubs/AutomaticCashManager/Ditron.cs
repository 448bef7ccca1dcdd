// Stand-in for the driver of the Ditron automatic cash machine (AutomaticCashManager). No machine
// is attached: the constructor fails as opening a missing device does; the till's device setup
// catches and logs it and goes on with no automatic drawer. The members below are never reached; a
// payment answers "not paid".
using System;
using System.IO;
using System.Threading.Tasks;

namespace AutomaticCashManager
{
    public class Ditron : IAutomaticCash
    {
        public Ditron(string path1, string path2, string path3)
        {
            throw new IOException("Cassetto automatico non collegato (" + path1 + ").");
        }

        public event UpdatePayment UpdatePaymentEvent
        {
            add { }
            remove { }
        }

        public event Action<Exception> ErrorResultEvent
        {
            add { }
            remove { }
        }

        public bool CanceledPayment { get; set; }

        public void Init()
        {
        }

        public Task<PaymentResult> Payment(double amount)
        {
            return Task.FromResult(new PaymentResult());
        }

        public void CancelPayment()
        {
        }
    }
}
