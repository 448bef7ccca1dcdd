namespace VisualApplicationFramework
{
    /// <summary>Style keys for dock panels; the first is the default.</summary>
    public enum DockPanelDictionary
    {
        Scroll_transparent,
        PopUpNumpad,
        TabelOnTabNumPad
    }
}
