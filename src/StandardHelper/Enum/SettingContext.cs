namespace StandardHelper.Enum
{
    /// <summary>Tab of the settings screen that shows a setting; Hidden ones get no tab.</summary>
    public enum SettingContext
    {
        General,
        Printer,
        Payments,
        Peripherals,
        Fidelity,
        Promotions,
        Display,
        Hidden = 100
    }
}
