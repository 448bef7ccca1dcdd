namespace VisualApplicationFramework
{
    /// <summary>Style keys for windows.</summary>
    public enum WindowsDictionary
    {
        /// <summary>
        /// Default is first, so it is the value 0.
        /// </summary>
        Default,
        AllWindows,
        CUSTOMER,
        CashMain,
        CwmUr1,
        Cyneren,
        DefaultNoText,
        ERROR,
        Item,
        PopUp,
        White,
        _DateSelect
    }
}
