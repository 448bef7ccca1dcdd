using System;
using System.Globalization;
using System.Linq;

namespace Common.Helper.Extention
{
    public static class NerpAuthHelper
    {
        /// <summary>
        /// Checks a supervisor token, an EAN-13 code: its first <paramref name="n"/> digits are a
        /// number the supervisor chooses (not 0), the next 12 - n digits are that number times
        /// <paramref name="secret"/>, its last 12 - n digits with zeros on the left, and the 13th
        /// digit is the EAN check digit. With secret 99 and n 5, the number 12345 gives
        /// 12345 1222155 and the check digit 7: 1234512221557.
        /// </summary>
        public static bool ValidaEan13(string code, int secret, int n)
        {
            code = code?.Trim();
            if (code == null || code.Length != 13 || !code.All(c => c >= '0' && c <= '9') || n < 1 || n > 11)
            {
                return false;
            }
            if (code[12] - '0' != EanHelper.CheckDigit(code.Substring(0, 12)))
            {
                return false;
            }

            var number = long.Parse(code.Substring(0, n), CultureInfo.InvariantCulture);
            var keyLength = 12 - n;
            var key = number * secret % (long)Math.Pow(10, keyLength);
            return number > 0 && code.Substring(n, keyLength) == key.ToString(CultureInfo.InvariantCulture).PadLeft(keyLength, '0');
        }
    }
}
