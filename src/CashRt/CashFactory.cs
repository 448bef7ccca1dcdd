/*
 * Builds the receipt-printer driver chosen in the global cash settings, using its model, serial
 * port, baud rate and cash-drawer flag. It returns null when the port is empty, the baud rate is
 * not positive, the model matches no case, or Epson initialization returns false or throws. The
 * Epson driver is initialized through the dispatcher given to the constructor. A created driver
 * gets its daily-closing handler attached before it is returned.
 */
using System;
using System.Windows.Threading;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using CashRt.Epson;
using StandardHelper.Enum;

namespace CashRt
{
    public class CashFactory
    {
        private Dispatcher _dispatcher;

        public CashFactory(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public ICashRt CreateCashRt()
        {
            var cashRtModel = GlobalPropertyCash.Instance().GetSetting<CashRtModel>(CashSetting.Rt);
            var cashRtPort = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CRt);
            var cashRtBaudrate = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.BaudRateRt);
            var withCashDrawer = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.WithCashDrawerRt);

            ICashRt cash = null;

            if (!cashRtPort.IsNullOrEmpties() && cashRtBaudrate > 0)
            {
                switch (cashRtModel)
                {
                    case CashRtModel.Ditron:
                        cash = new DitronWecStream(cashRtPort, cashRtBaudrate);
                        break;
                    case CashRtModel.Epson:
                        var epson = new EpsonRT(cashRtPort, EpsonModel.TM_T88V, true);
                        epson.InitConfig();
                        // Invoke runs synchronously, so cash is already set when the switch ends;
                        // with a null dispatcher Init never runs and cash stays null.
                        _dispatcher?.Invoke(() =>
                        {
                            try
                            {
                                if (epson.Init(withCashDrawer))
                                {
                                    cash = epson;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception is logged and not rethrown, so the caller only
                                // sees a null result.
                                Logger.Error(ex);
                            }
                        });
                        break;
                }
            }
            if (cash != null)
            {
                cash.DoDailyClosing = SymeLor.Db.Queries.DoDailyClosing;
            }

            return cash;
        }
    }
}
