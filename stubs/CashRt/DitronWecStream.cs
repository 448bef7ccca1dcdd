// Stand-in for the Ditron fiscal printer driver of the CashRt library (setting Rt Ditron, with the
// port CRt and BaudRateRt > 0): the printer is there on that port (see FiscalPrinter).
using StandardHelper.Enum;

namespace CashRt
{
    public class DitronWecStream : FiscalPrinter
    {
        public DitronWecStream(string port, int baudRate) : base(port)
        {
        }

        public override CashRtModel CashRtModel
        {
            get { return CashRtModel.Ditron; }
        }
    }
}
