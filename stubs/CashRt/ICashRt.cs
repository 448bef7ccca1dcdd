// Stand-in for the fiscal printer library (CashRt): the interface of its drivers, with the
// members the till calls.
using System;
using Common.Model;
using StandardHelper.Enum;
using StandardHelper.Models;

namespace CashRt
{
    public interface ICashRt
    {
        event EventHandler<string> OnCommandError;
        event Action<object, RtState, RtState> OnStatusChanged;
        event EventHandler<bool> OnDailyClosing;
        event EventHandler<bool> OnDailyClosed;

        CashRtModel CashRtModel { get; }
        RtState LastState { get; }
        Func<bool> DoDailyClosing { get; set; }

        bool GetSerialPrinter(out string serial);
        bool IsNecessaryFiscalClose();
        void SendToDisplay(string line1, string line2, string line3, string line4);
        void OpenCash();
        void Close();

        bool Sell(SellRow[] rows, Payments payments, CustomerModel customer, ref string ticketNo);
        bool SellNoFiscal(SellRow[] rows, Payments payments, CustomerModel customer, bool option, string text = "");
        bool CancelReceipt(DocumentsModel document, SellRow[] rows, out string receipt);
        bool ReturnItemReceipt(SellRow[] rows, out string ticketNo);
        void PrintManageDocument(string[] lines, string barcode = null);
        bool RePrintLastTicket();

        bool DailyClosing(bool option);
        bool DailyRead();
        bool BaseSetting();
        bool SendFeesRT();
        bool SendLottery();

        double GetRefundCounter();
        double GetHopperCounter();
        string GetSalesCounter();
    }
}
