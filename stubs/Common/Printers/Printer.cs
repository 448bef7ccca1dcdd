// Stand-in for the receipt printer of the Common library (Common.Printers), chosen by PrinterModel
// TSP_POS_100iii, on the USB path PrinterPathUsb or, with PrinterConnectionType LAN, at the address
// PrinterPathLan and port PrinterPathPort. The printer is there, without a connection being opened:
// what it is given to print goes to the log (Common.Helper.Logger), and a ticket without a number
// gets the next one from its counter, kept over a restart in Printer.txt in the program's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Helper;
using Common.Model;
using StandardHelper.Models;

namespace Common.Printers
{
    public class Printer
    {
        private readonly string _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printer.txt");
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

        /// <summary>Prints the ticket under <paramref name="ticketNo"/>, or else under the next number of its counter, and gives that number.</summary>
        public string PrintTicket(SellRow[] rows, Payments payments, CustomerModel customer, bool invoice, bool copy, string ticketNo, string caption)
        {
            if (string.IsNullOrEmpty(ticketNo))
            {
                ticketNo = ((File.Exists(_path) ? int.Parse(File.ReadAllText(_path)) : 0) + 1).ToString();
                File.WriteAllText(_path, ticketNo);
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

        public void PrintManageDocument(string[] lines, string barcode, string title = null, bool cashierCopy = false, bool option = false)
        {
            _lines.Add(title);
            _lines.AddRange(lines);
            _lines.Add(barcode);
            CloseAndCut();
            Print();
        }

        /// <summary>What a line of a receipt comes to: its price less the discount, plus the increments.</summary>
        internal static double Amount(SellRow row)
        {
            return row.Price - row.Discount + row.Increments;
        }

        /// <summary>The body of a receipt, as this printer and the fiscal printer print it: lines, total and payment texts.</summary>
        internal static IEnumerable<string> TicketLines(SellRow[] rows, Payments payments)
        {
            return rows.Select(r => r.Description + "  " + r.Quantity + "  " + Amount(r).ToString("0.00"))
                .Append("TOTALE " + rows.Sum(Amount).ToString("0.00"))
                .Concat(payments?.PosPayment ?? new string[0])
                .Concat(payments?.EndStrings ?? new string[0]);
        }
    }
}
