// Stand-in for the barcode scanner library (SerialReader): the commands the till sends to a
// scanner (stop and resume reading while the till is busy or a manual entry is open).
namespace SerialReader
{
    public enum CommandToSend
    {
        DisableScanner,
        EnableScanner,
        HolterShort,
        HolterOff
    }
}
