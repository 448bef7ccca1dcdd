// Stand-in for the client of the GdoPay payment service (E_Payments), as a card terminal and for
// meal vouchers. Its terminal is a device that is there and free: it approves the amount asked,
// in cents, with the receipt lines. A paper meal voucher is confirmed, once, with its value when the
// service knows it (PaperVouchers of the stand-ins' own database); a used or unknown one is
// refused.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CR_ClientManagerService;
using PosManager;

namespace E_Payments
{
    public class GdoPayConnector : IPos, IDisposable
    {
        public GdoPayConnector(string apiKey, int terminalId, string pairingCode)
        {
        }

        /// <summary>Pays a meal voucher amount on the terminal, which answers in cents.</summary>
        public Task<GdoPayResult> PayBpeAsync(float amount)
        {
            var paid = Math.Round(amount, 2);
            return Task.FromResult(new GdoPayResult { state = "Approved", amount = paid, printData = string.Join("\n", receipt("Buoni pasto elettronici", paid)) });
        }

        /// <summary>Pays and confirms the paper meal voucher with this code.</summary>
        public Task<GdoPayResult> PayAndConfirmBpAsync(string code)
        {
            return Task.Run(() =>
            {
                using (var db = new StandInEntities())
                {
                    var voucher = db.PaperVouchers.Find(code);
                    if (voucher == null || voucher.Used)
                    {
                        return new GdoPayResult { state = "Refused" };
                    }

                    voucher.Used = true;
                    db.SaveChanges();
                    return new GdoPayResult { state = "Confirmed", amount = voucher.Value, printData = string.Join("\n", receipt("Buono pasto " + code, voucher.Value)) };
                }
            });
        }

        public Task<GdoPayPollingResponse> PollingAsync(GdoPayPollingRequest request)
        {
            return Task.FromResult(new GdoPayPollingResponse { error = "no_active_transaction" });
        }

        public Task<Tuple<bool, List<string>>> PaymentRequest(bool bankit, double amount, string terminalCode)
        {
            return Task.FromResult(Tuple.Create(true, receipt("Pagamento carta", amount)));
        }

        public void Dispose()
        {
        }

        private static List<string> receipt(string payment, double amount)
        {
            return new List<string> { "GdoPay", payment, $"Importo EUR {amount:0.00}", DateTime.Now.ToString("g"), "Approvato" };
        }
    }
}
