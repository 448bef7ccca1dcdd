namespace StandardHelper.Enum
{
    /// <summary>Serial stop bits, with the values of System.IO.Ports.StopBits.</summary>
    public enum StopBits
    {
        None,
        One,
        Two,
        OnePointFive
    }
}
