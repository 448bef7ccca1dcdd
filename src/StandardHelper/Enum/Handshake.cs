namespace StandardHelper.Enum
{
    /// <summary>Serial handshake, with the values of System.IO.Ports.Handshake.</summary>
    public enum Handshake
    {
        None,
        XOnXOff,
        RequestToSend,
        RequestToSendXOnXOff
    }
}
