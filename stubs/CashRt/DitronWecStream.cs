// Stand-in for the Ditron fiscal printer driver of the CashRt library. No printer is attached:
// the constructor fails as opening a missing serial port does, so CashFactory hands out no
// driver and the till goes on without a fiscal printer (initRT shows its error popup, the daily
// closing check logs it). The members below are never reached; they answer "not done".
using System;
using System.IO;
using Common.Model;
using StandardHelper.Enum;
using StandardHelper.Models;

namespace CashRt
{
    public class DitronWecStream : ICashRt
    {
        public DitronWecStream(string port, int baudRate)
        {
            throw new IOException("Stampante fiscale non collegata (" + port + ").");
        }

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

        public CashRtModel CashRtModel
        {
            get { return CashRtModel.Ditron; }
        }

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
