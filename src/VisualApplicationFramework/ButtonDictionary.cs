/*
 * Names the button styles that CiD's AddButton overloads apply; GetStyle looks them up by member,
 * so a name shared with another style dictionary still finds the button style.
 */
namespace VisualApplicationFramework
{
    /// <summary>Style keys for buttons; CiD.GetStyle finds the style of each.</summary>
    public enum ButtonDictionary
    {
        /// <summary>
        /// Value 0, so the style when the first AddButton overload is given none.
        /// </summary>
        Default,
        ADD_CLIENT,
        BigWidthAvailableButtonBase,
        ButtonBasePayment,
        ButtonItemLabel,
        ButtonTransMenuDefault,
        ButtonTransMenuResize,
        CashAccountNumber,
        CashBottomOrder23,
        CashCounter,
        Circular,
        Cyneren1,
        ItemMainButton,
        NavigationButton,
        ReadCode,
        XDiscVal
    }
}
