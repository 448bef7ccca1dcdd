namespace StandardHelper.Enum
{
    public enum LoggerLevel
    {
        /// <summary>
        /// Values run 0 to 3 in this order; moving a member changes its number.
        /// </summary>
        Error,
        Warning,
        Info,
        Debug
    }
}
