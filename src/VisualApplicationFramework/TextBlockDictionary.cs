namespace VisualApplicationFramework
{
    /// <summary>Style keys for text blocks, such as the message of a popup.</summary>
    public enum TextBlockDictionary
    {
        Default,
        Cyneren,
        Nothing,
        PopUpAsk,
        TextBlock,
        TextBlockLarge,
        TitleLeft,
        pupWrapPn
    }
}
