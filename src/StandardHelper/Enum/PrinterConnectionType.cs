namespace StandardHelper.Enum
{
    public enum PrinterConnectionType
    {
        /// <summary>
        /// USB is 0, the value a field left unset takes.
        /// </summary>
        USB,
        LAN
    }
}
