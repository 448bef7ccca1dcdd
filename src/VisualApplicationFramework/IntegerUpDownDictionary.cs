namespace VisualApplicationFramework
{
    /// <summary>Style keys for whole number boxes.</summary>
    public enum IntegerUpDownDictionary
    {
        Normal,
        CashMove
    }
}
