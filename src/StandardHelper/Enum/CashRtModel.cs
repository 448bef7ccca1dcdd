namespace StandardHelper.Enum
{
    /// <summary>
    /// The Rt setting stores the number, and its default "0" is None.
    /// </summary>
    public enum CashRtModel
    {
        None,
        Ditron,
        Epson,
        Custom
    }
}
