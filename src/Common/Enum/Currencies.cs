namespace Common.Enum
{
    /// <summary>
    /// EUR is member 0, so it is also default(Currencies).
    /// </summary>
    public enum Currencies
    {
        EUR
    }
}
