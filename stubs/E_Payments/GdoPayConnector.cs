// Stand-in for the client of the GdoPay payment service (E_Payments), as a card terminal and for
// meal vouchers. The service is not reachable and nothing is ever paid: payments and the polling
// of the terminal give no result, and a card payment is refused with no receipt lines.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PosManager;

namespace E_Payments
{
    public class GdoPayConnector : IPos, IDisposable
    {
        public GdoPayConnector(string apiKey, int terminalId, string pairingCode)
        {
        }

        /// <summary>Pays a meal voucher amount on the terminal.</summary>
        public Task<GdoPayResult> PayBpeAsync(float amount)
        {
            return Task.FromResult<GdoPayResult>(null);
        }

        /// <summary>Pays and confirms the paper meal voucher with this code.</summary>
        public Task<GdoPayResult> PayAndConfirmBpAsync(string code)
        {
            return Task.FromResult<GdoPayResult>(null);
        }

        public Task<GdoPayPollingResponse> PollingAsync(GdoPayPollingRequest request)
        {
            return Task.FromResult<GdoPayPollingResponse>(null);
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
