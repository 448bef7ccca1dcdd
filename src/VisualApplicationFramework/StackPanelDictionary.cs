namespace VisualApplicationFramework
{
    /// <summary>Style keys for stack panels.</summary>
    public enum StackPanelDictionary
    {
        CashRowButtons,
        Centered_Horizontal_reverse,
        WithBtn
    }
}
