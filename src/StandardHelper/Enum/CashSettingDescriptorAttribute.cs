using System;

namespace StandardHelper.Enum
{
    /// <summary>
    /// Describes a CashSetting: the value stored when the key is missing, the type it is read
    /// and edited as, and the settings tab that shows it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CashSettingDescriptorAttribute : Attribute
    {
        public CashSettingDescriptorAttribute(string defaultValue, Type settingType, SettingContext settingContext)
        {
            DefaultValue = defaultValue;
            SettingType = settingType;
            SettingContext = settingContext;
        }

        public string DefaultValue { get; set; }
        public Type SettingType { get; set; }
        public SettingContext SettingContext { get; set; }
        /// <summary>Source of a multiple choice stored as comma-separated IDs ("Departments").</summary>
        public string ComboboxSource { get; set; }
        /// <summary>A text setting that holds a folder, chosen with a browse button.</summary>
        public bool FolderBtn { get; set; }
        /// <summary>A text setting edited without showing it.</summary>
        public bool Password { get; set; }
    }
}
