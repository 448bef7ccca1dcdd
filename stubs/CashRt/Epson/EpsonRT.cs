// Stand-in for the Epson fiscal printer driver of the CashRt library (setting Rt Epson, with the
// port CRt and BaudRateRt > 0): the printer is there on that port and Init answers true (see
// FiscalPrinter).
using StandardHelper.Enum;

namespace CashRt.Epson
{
    public class EpsonRT : FiscalPrinter
    {
        public EpsonRT(string port, EpsonModel model, bool option) : base(port)
        {
        }

        public void InitConfig()
        {
        }

        public bool Init(bool withCashDrawer)
        {
            return true;
        }

        public override CashRtModel CashRtModel
        {
            get { return CashRtModel.Epson; }
        }
    }
}
