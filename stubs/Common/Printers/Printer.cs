// Stand-in for the receipt printer of the Common library (Common.Printers), chosen by PrinterModel
// TSP_POS_100iii, on the USB path PrinterPathUsb or, with PrinterConnectionType LAN, at the address
// PrinterPathLan and port PrinterPathPort. The printer is there, without a connection being opened:
// what it is given to print goes to the log (Common.Helper.Logger), and a ticket without a number
// gets the one after the till's PrinterTicketNo setting, the number of the last ticket printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.GlobalProperties;
using Common.Helper;
using Common.Model;
using StandardHelper.Enum;
using StandardHelper.Models;

namespace Common.Printers
{
    public class Printer
    {
        private readonly string _name;
        private readonly List<string> _lines = new List<string>();

        public Printer(string usbPath)
        {
            _name = usbPath;
        }

        public Printer(string ipAddress, int port)
        {
            _name = ipAddress + ":" + port;
        }

        public void InitPrinter()
        {
            _lines.Clear();
        }

        public void WriteLine(string text)
        {
            _lines.Add(text);
        }

        public void CloseAndCut()
        {
            _lines.Add("--- taglio ---");
        }

        public void Print()
        {
            Logger.Info("Stampante " + _name + ":" + Environment.NewLine + string.Join(Environment.NewLine, _lines));
            _lines.Clear();
        }

        /// <summary>Prints the ticket under <paramref name="ticketNo"/>, or else under the one after PrinterTicketNo, and gives that number.</summary>
        public string PrintTicket(SellRow[] rows, Payments payments, CustomerModel customer, bool invoice, bool copy, string ticketNo, string caption)
        {
            if (string.IsNullOrEmpty(ticketNo))
            {
                ticketNo = (GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.PrinterTicketNo) + 1).ToString();
            }
            _lines.Add(caption);
            _lines.Add(invoice ? "FATTURA" : "RICEVUTA");
            if (copy)
                _lines.Add("COPIA");
            _lines.AddRange(TicketLines(rows, payments));
            _lines.Add(DateTime.Now.ToString("G") + " N. " + ticketNo);
            CloseAndCut();
            Print();
            return ticketNo;
        }

        /// <summary>Prints the document, and a second time for the cashier when <paramref name="cashierCopy"/> is set.</summary>
        public void PrintManageDocument(string[] lines, string barcode, string title = null, bool cashierCopy = false, bool option = false)
        {
            for (var copies = cashierCopy ? 2 : 1; copies > 0; copies--)
            {
                _lines.Add(title);
                _lines.AddRange(lines);
                _lines.Add(barcode);
                CloseAndCut();
                Print();
            }
        }

        /// <summary>What a line of a receipt comes to: its price less the discount, plus the increments.</summary>
        internal static double Amount(SellRow row)
        {
            return row.Price - row.Discount + row.Increments;
        }

        /// <summary>What a receipt comes to: what was paid, where the payments are given, or else the sum of its lines.</summary>
        internal static double Total(SellRow[] rows, Payments payments)
        {
            return Math.Round(payments?.Total ?? rows.Sum(Amount), 2);
        }

        /// <summary>
        /// The body of a receipt, as this printer and the fiscal printer print it: lines, the
        /// subtotal's discount (an increment is a negative one) and rounding, total, payment texts
        /// and the lottery code.
        /// </summary>
        internal static IEnumerable<string> TicketLines(SellRow[] rows, Payments payments)
        {
            return rows.Select(r => r.Description + "  " + r.Quantity + "  " + Amount(r).ToString("0.00"))
                .Append(payments?.TotalDiscount is double discount && discount != 0 ? "SCONTO " + (-discount).ToString("0.00") : null)
                .Append(payments?.Arr is double arr && arr != 0 ? "ARROTONDAMENTO " + (-arr).ToString("0.00") : null)
                .Append("TOTALE " + Total(rows, payments).ToString("0.00"))
                .Concat(payments?.PosPayment ?? new string[0])
                .Concat(payments?.EndStrings ?? new string[0])
                .Append(string.IsNullOrEmpty(payments?.LotteryCode) ? null : "CODICE LOTTERIA " + payments.LotteryCode)
                .Where(line => line != null);
        }
    }
}
