// Stand-in for the barcode scanner library (SerialReader): a scanner on a serial port, which
// reports each line it reads.
using System;

namespace SerialReader
{
    public interface IScanner
    {
        event EventHandler<string> OnReadNewLine;

        void Open();
        void Close();
        void SendCommand(CommandToSend command);
    }
}
