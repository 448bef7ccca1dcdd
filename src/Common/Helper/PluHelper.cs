using System.Collections.Generic;
using System.Linq;
using Common.Model;

namespace Common.Helper
{
    public static class PluHelper
    {
        /// <summary>
        /// Reads a label printed by a shop scale. The Mask of a scale describes its labels with one
        /// character for each digit of the code: a digit must be found as written, P is the PLU,
        /// I the price in cents, W the weight in grams, B the bag number, C the EAN check digit of
        /// the digits before it, and any other character a digit that isn't read. The first scale
        /// whose mask fits the code (same length, fixed digits and check digit right, PLU not over
        /// its PluMax when that is set) gives the result, with the scale's balance group. A code
        /// that fits no scale gives a result that is neither a PLU nor a bag.
        /// </summary>
        public static ParseCodePluModel ParseBarcode(string code, BalanceModel[] balances)
        {
            if (!code.All(c => c >= '0' && c <= '9'))
            {
                return new ParseCodePluModel();
            }

            foreach (var balance in balances)
            {
                var mask = balance.Mask?.Trim().ToUpperInvariant();
                if (string.IsNullOrEmpty(mask) || mask.Length != code.Length)
                {
                    continue;
                }

                var fits = true;
                var fields = new Dictionary<char, string>();
                for (var i = 0; i < mask.Length && fits; i++)
                {
                    var m = mask[i];
                    if (m >= '0' && m <= '9')
                    {
                        fits = code[i] == m;
                    }
                    else if (m == 'C')
                    {
                        fits = code[i] - '0' == EanHelper.CheckDigit(code.Substring(0, i));
                    }
                    else
                    {
                        fields.TryGetValue(m, out var digits);
                        fields[m] = digits + code[i];
                    }
                }

                int? read(char field) => fields.TryGetValue(field, out var digits) ? int.Parse(digits) : (int?)null;

                var plu = read('P');
                if (!fits || (plu.HasValue && balance.PluMax > 0 && plu > balance.PluMax))
                {
                    continue;
                }

                return new ParseCodePluModel
                {
                    IsPlu = plu.HasValue,
                    IsBag = fields.ContainsKey('B'),
                    Balance = balance,
                    BalanceGroup = balance.BalanceGroup,
                    Plu = plu ?? 0,
                    Price = read('I'),
                    Weight = read('W'),
                    Bag = read('B')
                };
            }
            return new ParseCodePluModel();
        }
    }
}
