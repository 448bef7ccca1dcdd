// Stand-in for the fiscal printer drivers of the CashRt library: a printer that is there on the
// port the settings give, without a word sent to it. It does what it is asked and prints to the
// log (Common.Helper.Logger). Each receipt gets its number from the printer's counters, as
// "closing-receipt" (0003-0012); what it sold (what the payments come to, where the till gives
// them) and refunded adds up until the daily closing, which starts a new closing and tells of
// itself through OnDailyClosing and OnDailyClosed from a worker thread, as a device's callback
// comes. A closing is due when the till's DoDailyClosing says so, or a day has passed. Its
// memory (counters, last receipt) is kept over a restart in <driver>.json in the program's
// folder. Its state never changes (paper in, cover shut), so OnStatusChanged and OnCommandError
// are never raised; no hopper is attached to it.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Common.Helper;
using Common.Model;
using Common.Printers;
using StandardHelper.Enum;
using StandardHelper.Models;

namespace CashRt
{
    public abstract class FiscalPrinter : ICashRt
    {
        /// <summary>What the printer keeps: the closing it is in and what happened since the last one.</summary>
        public class Memory
        {
            public int Closing { get; set; } = 1;
            public int Receipt { get; set; }
            public double Sales { get; set; }
            public double Refunds { get; set; }
            public DateTime? FirstReceipt { get; set; }
            public string[] LastReceipt { get; set; } = new string[0];
        }

        private readonly string _port;
        private readonly string _path;
        private Memory _memory;

        protected FiscalPrinter(string port)
        {
            _port = port;
            _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetType().Name + ".json");
            _memory = File.Exists(_path) ? JsonSerializer.Deserialize<Memory>(File.ReadAllText(_path)) : new Memory();
        }

#pragma warning disable CS0067 // never raised: no command fails and the state never changes
        public event EventHandler<string> OnCommandError;
        public event Action<object, RtState, RtState> OnStatusChanged;
#pragma warning restore CS0067
        public event EventHandler<bool> OnDailyClosing;
        public event EventHandler<bool> OnDailyClosed;

        public abstract CashRtModel CashRtModel { get; }

        public RtState LastState { get; }

        public Func<bool> DoDailyClosing { get; set; }

        public bool GetSerialPrinter(out string serial)
        {
            serial = CashRtModel + "-" + _port;
            return true;
        }

        /// <summary>True when the till's DoDailyClosing asks for it, or the receipts since the last closing began on an earlier day.</summary>
        public bool IsNecessaryFiscalClose()
        {
            return DoDailyClosing?.Invoke() == true || _memory.FirstReceipt < DateTime.Today;
        }

        public void SendToDisplay(string line1, string line2, string line3, string line4)
        {
        }

        public void OpenCash()
        {
            print("APERTURA CASSETTO");
        }

        public void Close()
        {
        }

        public bool Sell(SellRow[] rows, Payments payments, CustomerModel customer, ref string ticketNo)
        {
            ticketNo = issue("DOCUMENTO COMMERCIALE", rows, payments, false);
            return true;
        }

        public bool SellNoFiscal(SellRow[] rows, Payments payments, CustomerModel customer, bool option, string text = "")
        {
            return print(new[] { "DOCUMENTO NON FISCALE", text }.Concat(Printer.TicketLines(rows, payments)).ToArray());
        }

        public bool CancelReceipt(DocumentsModel document, SellRow[] rows, out string receipt)
        {
            receipt = issue("ANNULLAMENTO DEL DOCUMENTO " + document.DocumentCode, rows, null, true);
            return true;
        }

        public bool ReturnItemReceipt(SellRow[] rows, out string ticketNo)
        {
            ticketNo = issue("DOCUMENTO DI RESO", rows, null, true);
            return true;
        }

        public void PrintManageDocument(string[] lines, string barcode = null)
        {
            print(lines.Append(barcode).ToArray());
        }

        public bool RePrintLastTicket()
        {
            return print(_memory.LastReceipt.Prepend("COPIA").ToArray());
        }

        /// <summary>Prints the closing's totals and starts a new closing.</summary>
        public bool DailyClosing(bool option)
        {
            report("CHIUSURA GIORNALIERA");
            _memory = new Memory { Closing = _memory.Closing + 1, LastReceipt = _memory.LastReceipt };
            save();
            Task.Run(() =>
            {
                OnDailyClosing?.Invoke(this, true);
                OnDailyClosed?.Invoke(this, true);
            });
            return true;
        }

        public bool DailyRead()
        {
            return report("LETTURA GIORNALIERA");
        }

        public bool BaseSetting()
        {
            return print("IMPOSTAZIONI DI BASE RICEVUTE");
        }

        public bool SendFeesRT()
        {
            return print("CORRISPETTIVI INVIATI");
        }

        public bool SendLottery()
        {
            return print("DATI DELLA LOTTERIA INVIATI");
        }

        public double GetRefundCounter()
        {
            return _memory.Refunds;
        }

        public double GetHopperCounter()
        {
            return 0;
        }

        public string GetSalesCounter()
        {
            return _memory.Sales.ToString("0.00");
        }

        /// <summary>Prints a receipt under the next number of the closing and adds it to the counters.</summary>
        private string issue(string title, SellRow[] rows, Payments payments, bool refund)
        {
            var amount = Printer.Total(rows, payments);
            _memory.Receipt++;
            _memory.FirstReceipt ??= DateTime.Now;
            if (refund)
                _memory.Refunds = Math.Round(_memory.Refunds + Math.Abs(amount), 2);
            else
                _memory.Sales = Math.Round(_memory.Sales + amount, 2);
            var number = $"{_memory.Closing:0000}-{_memory.Receipt:0000}";
            _memory.LastReceipt = Printer.TicketLines(rows, payments).Prepend(title).Append(DateTime.Now.ToString("G") + " N. " + number).ToArray();
            save();
            print(_memory.LastReceipt);
            return number;
        }

        private bool report(string title)
        {
            return print(title + " N. " + _memory.Closing, "DOCUMENTI " + _memory.Receipt,
                "VENDITE " + _memory.Sales.ToString("0.00"), "RESI " + _memory.Refunds.ToString("0.00"));
        }

        private bool print(params string[] lines)
        {
            Logger.Info(CashRtModel + " " + _port + ":" + Environment.NewLine + string.Join(Environment.NewLine, lines));
            return true;
        }

        private void save()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(_memory));
        }
    }
}
