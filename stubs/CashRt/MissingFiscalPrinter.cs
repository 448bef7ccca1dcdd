// Stand-in for the fiscal printer drivers of the CashRt library: what a driver answers when no
// printer is attached. The drivers never hand one out (see DitronWecStream and EpsonRT), so these
// members are never reached; they answer "not done".
using System;
using Common.Model;
using StandardHelper.Enum;
using StandardHelper.Models;

namespace CashRt
{
    public abstract class MissingFiscalPrinter : ICashRt
    {
        public event EventHandler<string> OnCommandError
        {
            add { }
            remove { }
        }

        public event Action<object, RtState, RtState> OnStatusChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<bool> OnDailyClosing
        {
            add { }
            remove { }
        }

        public event EventHandler<bool> OnDailyClosed
        {
            add { }
            remove { }
        }

        public abstract CashRtModel CashRtModel { get; }

        public RtState LastState
        {
            get { return 0; }
        }

        public Func<bool> DoDailyClosing { get; set; }

        public bool GetSerialPrinter(out string serial)
        {
            serial = null;
            return false;
        }

        public bool IsNecessaryFiscalClose()
        {
            return false;
        }

        public void SendToDisplay(string line1, string line2, string line3, string line4)
        {
        }

        public void OpenCash()
        {
        }

        public void Close()
        {
        }

        public bool Sell(SellRow[] rows, Payments payments, CustomerModel customer, ref string ticketNo)
        {
            return false;
        }

        public bool SellNoFiscal(SellRow[] rows, Payments payments, CustomerModel customer, bool option, string text = "")
        {
            return false;
        }

        public bool CancelReceipt(DocumentsModel document, SellRow[] rows, out string receipt)
        {
            receipt = null;
            return false;
        }

        public bool ReturnItemReceipt(SellRow[] rows, out string ticketNo)
        {
            ticketNo = null;
            return false;
        }

        public void PrintManageDocument(string[] lines, string barcode = null)
        {
        }

        public bool RePrintLastTicket()
        {
            return false;
        }

        public bool DailyClosing(bool option)
        {
            return false;
        }

        public bool DailyRead()
        {
            return false;
        }

        public bool BaseSetting()
        {
            return false;
        }

        public bool SendFeesRT()
        {
            return false;
        }

        public bool SendLottery()
        {
            return false;
        }

        public double GetRefundCounter()
        {
            return 0;
        }

        public double GetHopperCounter()
        {
            return 0;
        }

        public string GetSalesCounter()
        {
            return "0";
        }
    }
}
