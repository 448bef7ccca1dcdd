using System;

namespace Common.Helper
{
    public static class EanHelper
    {
        /// <summary>
        /// The EAN-13 of the code: its first 12 digits (with zeros on the left when it is
        /// shorter) followed by their check digit. A 13th digit given is replaced.
        /// </summary>
        public static string EanNum(string code)
        {
            var digits = code.Length >= 12 ? code.Substring(0, 12) : code.PadLeft(12, '0');
            return digits + CheckDigit(digits);
        }

        /// <summary>The EAN check digit of the digits: weights 3 and 1 in turn from the rightmost.</summary>
        internal static int CheckDigit(string digits)
        {
            var sum = 0;
            for (var i = 0; i < digits.Length; i++)
            {
                var c = digits[digits.Length - 1 - i];
                if (c < '0' || c > '9')
                {
                    throw new FormatException($"'{digits}' non è un codice numerico.");
                }
                sum += (c - '0') * (i % 2 == 0 ? 3 : 1);
            }
            return (10 - sum % 10) % 10;
        }
    }
}
