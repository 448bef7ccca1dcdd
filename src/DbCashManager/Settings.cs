namespace DbCashManager
{
    /// <summary>One setting of the till, keyed by the number of its CashSetting.</summary>
    public partial class Settings
    {
        public int SettingKey { get; set; }
        public string SettingValue { get; set; }
    }
}
