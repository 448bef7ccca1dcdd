using System;
using System.Globalization;

namespace Common.Helper.Extention
{
    public static class StringExtender
    {
        /// <summary>True for null, empty or blank text.</summary>
        public static bool IsNullOrEmpties(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>The whole number in the text (0 for null); other text throws FormatException.</summary>
        public static int ToInt(this string value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static int? ToIntOrNull(this string value)
        {
            return int.TryParse(value, out var res) ? res : (int?)null;
        }
    }
}
