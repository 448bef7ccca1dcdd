namespace StandardHelper.Enum
{
    /// <summary>
    /// AutomaticDrawerType stores the number, and its default "0" is VneCastelli.
    /// </summary>
    public enum AutomaticDrownerType
    {
        VneCastelli,
        Ditron,
        Cashmatic,
        Glory
    }
}
