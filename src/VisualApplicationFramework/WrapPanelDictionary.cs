namespace VisualApplicationFramework
{
    /// <summary>Style keys for wrap panels; the first is the default.</summary>
    public enum WrapPanelDictionary
    {
        DefaultVerticalScrollable,
        CynerenPopUp,
        PopupOperationList
    }
}
