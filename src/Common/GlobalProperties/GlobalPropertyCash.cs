using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Common.Model;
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

        /// <summary>The program's folder.</summary>
        public string CashBasePath { get; set; }

        public Application CurrentApplication { get; set; }

        /// <summary>Version of the till program, told to the update checker and the server.</summary>
        public int CashVersion { get; set; }

        public bool Licensed { get; set; }

        /// <summary>
        /// True while the login window waits for an operator: the automatic daily closing runs
        /// only then.
        /// </summary>
        public bool IsOnLogin { get; set; }

        /// <summary>True while the automatic daily closing is running.</summary>
        public bool DailyClosingProgress { get; set; }

        /// <summary>The operator logged in.</summary>
        public UserModel CashUser { get; set; }

        /// <summary>The HTTP listener started after the login.</summary>
        public SymeLor.Listners.ListnerHttp ListnerHttp { get; set; }

        /// <summary>Number of this till (setting MachineId), printed on its documents.</summary>
        public int CashCode { get; set; }

        /// <summary>ID of this till on the server (setting MachineCode).</summary>
        public long CashID { get; set; }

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
