// Stand-in for the Datalogic Magellan scanner driver of the SerialReader library, chosen by
// ScannerModel BarcodeDatalogicMagellan3100VSI or 3120VSI with ScannerSerialPort,
// ScannerSerialBaudRate, ScannerSerialParity, ScannerSerialDataBits, ScannerSerialStopBits and
// ScannerSerialHandshake. A small working replacement over System.IO.Ports: Open opens the port
// with those settings and each line the scanner sends (ended by a line feed) is raised as
// OnReadNewLine; DisableScanner drops the lines until EnableScanner, and the holster commands
// change nothing. A port that isn't there fails to open; the till logs it and goes on.
using System;
using System.IO.Ports;
using Common.Helper;

namespace SerialReader
{
    public class DatalogicMagellan27 : IScanner
    {
        private readonly SerialPort _port;
        private bool _disabled;

        public DatalogicMagellan27(string portName, int baudRate, StandardHelper.Enum.Parity parity, int dataBits, StandardHelper.Enum.StopBits stopBits, StandardHelper.Enum.Handshake handshake)
        {
            _port = new SerialPort(portName, baudRate, (Parity)parity, dataBits, (StopBits)stopBits) { Handshake = (Handshake)handshake };
            _port.DataReceived += (sender, e) =>
            {
                try
                {
                    while (_port.IsOpen && _port.BytesToRead > 0)
                    {
                        var line = _port.ReadLine();
                        if (!_disabled)
                            OnReadNewLine?.Invoke(this, line);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };
        }

        public event EventHandler<string> OnReadNewLine;

        public void Open()
        {
            _port.Open();
        }

        public void Close()
        {
            _port.Close();
        }

        public void SendCommand(CommandToSend command)
        {
            if (command == CommandToSend.DisableScanner || command == CommandToSend.EnableScanner)
                _disabled = command == CommandToSend.DisableScanner;
        }
    }
}
