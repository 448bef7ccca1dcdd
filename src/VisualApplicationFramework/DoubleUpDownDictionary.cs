namespace VisualApplicationFramework
{
    /// <summary>Style keys for decimal number boxes.</summary>
    public enum DoubleUpDownDictionary
    {
        Normal,
        CashMove
    }
}
