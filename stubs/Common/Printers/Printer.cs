// Stand-in for the receipt printer of the Common library (Common.Printers), on a USB path or on
// the network at the address and port the settings give. No printer is attached and no
// connection is opened: the constructors fail as opening a missing printer does; the till's
// printer setup shows its printer error popup and goes on with no printer. The members below
// are never reached; nothing is printed and no ticket number is given.
using System.IO;
using Common.Model;
using StandardHelper.Models;

namespace Common.Printers
{
    public class Printer
    {
        public Printer(string usbPath)
        {
            throw new IOException("Stampante non collegata (" + usbPath + ").");
        }

        public Printer(string ipAddress, int port)
        {
            throw new IOException("Stampante non collegata (" + ipAddress + ":" + port + ").");
        }

        public void InitPrinter()
        {
        }

        public void WriteLine(string text)
        {
        }

        public void CloseAndCut()
        {
        }

        public void Print()
        {
        }

        public string PrintTicket(SellRow[] rows, Payments payments, CustomerModel customer, bool invoice, bool copy, string ticketNo, string caption)
        {
            return null;
        }

        public void PrintManageDocument(string[] lines, string barcode, string title = null, bool cashierCopy = false, bool option = false)
        {
        }
    }
}
