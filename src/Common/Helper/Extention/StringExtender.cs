using System;
using System.Globalization;
using System.Linq;
using System.Text;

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

        /// <summary>The number as the current culture writes it, without group separators; null for other text.</summary>
        public static double? ToDoubleOrNull(this string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var res) ? res : (double?)null;
        }

        /// <summary>The first <paramref name="length"/> characters, or the whole text when it is shorter.</summary>
        public static string Left(this string value, int length)
        {
            return value.Length <= length ? value : value.Substring(0, length);
        }

        /// <summary>The last <paramref name="length"/> characters, or the whole text when it is shorter.</summary>
        public static string Right(this string value, int length)
        {
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        /// <summary>The parts between the separators, trimmed, without empty ones; none for null or blank text.</summary>
        public static string[] ToArrayable(this string value, char separator)
        {
            return ToArrayable<string>(value, separator);
        }

        /// <summary>The parts between the separators, each read as <typeparamref name="T"/>.</summary>
        public static T[] ToArrayable<T>(this string value, char separator)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return new T[0];
            }
            return value.Split(separator)
                .Select(s => s.Trim())
                .Where(s => s.Length > 0)
                .Select(s => (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture))
                .ToArray();
        }

        /// <summary>The text as UTF-8 bytes.</summary>
        public static byte[] ToBinary(this string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }
    }
}
