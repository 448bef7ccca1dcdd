using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Common.MessageDictionary;

namespace Common.BindingConverter
{
    /// <summary>Shows a member of the enum by the name MessageDictonaryManager gives it.</summary>
    public class BindConvEnumToText : IValueConverter
    {
        private readonly Type _enumType;

        /// <summary>
        /// enumType must be an enum type; Enum.GetName and Enum.GetNames throw otherwise.
        /// </summary>
        public BindConvEnumToText(Type enumType)
        {
            _enumType = enumType;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // A value with no named member, such as 7 in a three-member enum, is looked up as "7".
            return toText(System.Enum.GetName(_enumType, value) ?? value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If two members share a text, the first declared one is returned.
            var name = System.Enum.GetNames(_enumType).FirstOrDefault(n => toText(n) == value as string);
            // Unmatched text leaves the source unchanged.
            return name == null ? Binding.DoNothing : System.Enum.Parse(_enumType, name);
        }

        private string toText(string memberName)
        {
            return MessageDictonaryManager.Instance().GetNameFromEnumValue(_enumType.Name, memberName);
        }
    }
}
