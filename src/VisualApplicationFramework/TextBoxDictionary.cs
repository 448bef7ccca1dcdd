namespace VisualApplicationFramework
{
    /// <summary>Style keys for text boxes.</summary>
    public enum TextBoxDictionary
    {
        /// <summary>
        /// Default is first, so it is the value 0.
        /// </summary>
        Default,
        CashMove,
        Cyneren1,
        Normal,
        NormalWidth,
        Nothing,
        SearchArticle,
        _VirtualTextBox042019
    }
}
