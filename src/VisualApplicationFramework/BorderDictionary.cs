namespace VisualApplicationFramework
{
    /// <summary>Style keys for borders; the first is the default.</summary>
    public enum BorderDictionary
    {
        Rounded_Border,
        BorderRow,
        CashPopUpAccount,
        Popupbackground
    }
}
