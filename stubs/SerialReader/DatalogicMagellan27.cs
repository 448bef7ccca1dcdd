// Stand-in for the Datalogic Magellan scanner driver of the SerialReader library. No scanner is
// attached: the constructor fails as opening a missing serial port does; the till's scanner
// setup logs it and goes on with no scanner (codes are typed in). The members below are never
// reached; no line is ever read.
using System;
using System.IO;
using StandardHelper.Enum;

namespace SerialReader
{
    public class DatalogicMagellan27 : IScanner
    {
        public DatalogicMagellan27(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
        {
            throw new IOException("Scanner non collegato (" + portName + ").");
        }

        public event EventHandler<string> OnReadNewLine
        {
            add { }
            remove { }
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void SendCommand(CommandToSend command)
        {
        }
    }
}
