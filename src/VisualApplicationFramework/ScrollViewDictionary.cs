namespace VisualApplicationFramework
{
    /// <summary>Style keys for scroll viewers.</summary>
    public enum ScrollViewDictionary
    {
        CashTicketComposition
    }
}
