// Stand-in for the Ditron fiscal printer driver of the CashRt library. No printer is attached:
// the constructor fails as opening a missing serial port does, so CashFactory hands out no
// driver and the till goes on without a fiscal printer (initRT shows its error popup, the daily
// closing check logs it).
using System.IO;
using StandardHelper.Enum;

namespace CashRt
{
    public class DitronWecStream : MissingFiscalPrinter
    {
        public DitronWecStream(string port, int baudRate)
        {
            throw new IOException("Stampante fiscale non collegata (" + port + ").");
        }

        public override CashRtModel CashRtModel
        {
            get { return CashRtModel.Ditron; }
        }
    }
}
