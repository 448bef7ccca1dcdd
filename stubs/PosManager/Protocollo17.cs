// Stand-in for the card terminal driver of PosManager that talks protocol 17 to a terminal on the
// network: PosType (or PosReceiptType) Protocol7A_REC__TECNOBOX__ICS2000__NEXI with PosIp, PosPort,
// TerminalCode, PosMerchant and PosWaitResponse (or the PosReceipt* ones) when PosEnabled (or
// PosReceiptEnabled). The terminal is there, but no connection is opened and the address is never
// called: Init and CheckState answer true, and a payment is approved for the amount asked, with the
// lines a terminal prints (also to the log); its approval number comes from a counter kept over a
// restart in Protocollo17.txt in the program's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Helper;

namespace PosManager
{
    public class Protocollo17 : IPos, IDisposable
    {
        private readonly string _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Protocollo17.txt");

        public Protocollo17(string ipAddress, int port, string terminalCode, string merchant, int waitResponse)
        {
        }

        public bool Init()
        {
            return true;
        }

        public bool CheckState()
        {
            return true;
        }

        public Task<Tuple<bool, List<string>>> PaymentRequest(bool bankit, double amount, string terminalCode)
        {
            var approval = (File.Exists(_path) ? int.Parse(File.ReadAllText(_path)) : 0) + 1;
            File.WriteAllText(_path, approval.ToString());
            var lines = new List<string>
            {
                "TERMINALE " + terminalCode,
                "PAGAMENTO " + amount.ToString("0.00") + " EUR",
                DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                "AUTORIZZAZIONE " + approval.ToString("000000"),
                "TRANSAZIONE ESEGUITA"
            };
            Logger.Info(string.Join(Environment.NewLine, lines));
            return Task.FromResult(Tuple.Create(true, lines));
        }

        public void Dispose()
        {
        }
    }
}
