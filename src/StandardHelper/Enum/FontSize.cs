namespace StandardHelper.Enum
{
    /// <summary>
    /// The six font sizes of ResizedView, largest first; each follows the screen height band.
    /// </summary>
    public enum FontSize
    {
        XXL,
        XL,
        L,
        M,
        S,
        XS,

        // The dashboard, payment, numpad and settings screens name the steps in words.
        Huge = XXL,
        ExtraLarge = XL,
        Large = L,
        Medium = M,
        Normal = M,
        Small = S,
        Tiny = XS,
        // The bill header's info lines, under the bill title in L.
        XxM = M,
        // The customer display's total caption, beside its value in L.
        ML = M,
        // The keypad popup's box, set to 18 beforehand: the nearest step is L.
        Semibold = L,
        // The bottom menu gives points of the 700 to 1079 band, where XL is 22 and XS is 12.
        Font22 = XL,
        Font11 = XS,
        // The category and item panels rank their sizes by number, one step apart.
        _2000 = XL,
        _1900 = L,
        _1600 = M,
        _1300 = S,
        _400 = XS
    }
}
