namespace StandardHelper.ExceptionH
{
    /// <summary>Codes written with a log line; 1000 is the code of a caught exception.</summary>
    public enum LogCodes
    {
        OK = 0,
        ExceptionRaised = 1000
    }
}
