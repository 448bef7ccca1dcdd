// Stand-in for the Epson fiscal printer driver of the CashRt library. No printer is attached:
// Init answers false, so CashFactory hands out no driver and the till goes on without a fiscal
// printer.
using StandardHelper.Enum;

namespace CashRt.Epson
{
    public class EpsonRT : MissingFiscalPrinter
    {
        public EpsonRT(string port, EpsonModel model, bool option)
        {
        }

        public void InitConfig()
        {
        }

        /// <summary>Answers false: there is no printer to initialise.</summary>
        public bool Init(bool withCashDrawer)
        {
            return false;
        }

        public override CashRtModel CashRtModel
        {
            get { return CashRtModel.Epson; }
        }
    }
}
