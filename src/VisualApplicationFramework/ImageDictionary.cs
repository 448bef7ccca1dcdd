namespace VisualApplicationFramework
{
    /// <summary>Style keys for images, the icons of buttons among them.</summary>
    public enum ImageDictionary
    {
        Default,
        Base,
        BigBase,
        Button_Circular,
        CashAccountNumber,
        CashBottomImage,
        CashButton,
        ItemImage,
        Logo,
        NavigationImage,
        Nerp_26Px,
        Nerp_28Px,
        Nothing
    }
}
