using System;
using System.Collections.Generic;
using System.Globalization;
using StandardHelper.Enum;

namespace Common.GlobalProperties
{
    /// <summary>
    /// State of the running till, shared by every screen: the settings cache and what the start
    /// and the login set.
    /// </summary>
    public class GlobalPropertyCash
    {
        private static readonly GlobalPropertyCash _instance = new GlobalPropertyCash();

        public static GlobalPropertyCash Instance()
        {
            return _instance;
        }

        /// <summary>Settings as stored, keyed by CashSetting; filled by Queries.Init.</summary>
        public Dictionary<CashSetting, string> CashSettings { get; set; } = new Dictionary<CashSetting, string>();

        /// <summary>
        /// The stored setting read as <typeparamref name="T"/>: "1" or "true" is a true bool, an
        /// enum is stored as its number, numbers as the current culture writes them. A missing or
        /// empty value gives the type's default (null for text).
        /// </summary>
        public T GetSetting<T>(CashSetting cashSetting)
        {
            CashSettings.TryGetValue(cashSetting, out var value);

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)value;
            if (string.IsNullOrEmpty(value))
                return default;
            if (type == typeof(bool))
                return (T)(object)(value == "1" || value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase));
            if (type.IsEnum)
                return (T)System.Enum.Parse(type, value, true);

            return (T)Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }
    }
}
