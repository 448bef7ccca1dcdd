// Stand-in for the card terminal driver of PosManager that talks protocol 17 to a terminal on
// the network, at the address and port the settings give. No terminal is there and no
// connection is opened: Init and CheckState answer false (the till shows its terminal error
// popups) and a payment is always refused, with no receipt lines.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PosManager
{
    public class Protocollo17 : IPos, IDisposable
    {
        public Protocollo17(string ipAddress, int port, string terminalCode, string merchant, int waitResponse)
        {
        }

        public bool Init()
        {
            return false;
        }

        public bool CheckState()
        {
            return false;
        }

        public Task<Tuple<bool, List<string>>> PaymentRequest(bool bankit, double amount, string terminalCode)
        {
            return Task.FromResult(Tuple.Create(false, new List<string>()));
        }

        public void Dispose()
        {
        }
    }
}
