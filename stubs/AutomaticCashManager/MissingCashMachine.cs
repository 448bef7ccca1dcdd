// Stand-in for the drivers of the automatic cash machines (AutomaticCashManager): no machine is
// attached, so building a driver fails as opening a missing device does; the till's device
// setup catches and logs it and goes on with no automatic drawer. The members below are never
// reached; a payment answers "not paid".
using System;
using System.IO;
using System.Threading.Tasks;

namespace AutomaticCashManager
{
    public abstract class MissingCashMachine : IAutomaticCash
    {
        protected MissingCashMachine(string path)
        {
            throw new IOException("Cassetto automatico non collegato (" + path + ").");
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
