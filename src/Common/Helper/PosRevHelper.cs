using System.Text;

namespace Common.Helper
{
    public static class PosRevHelper
    {
        /// <summary>
        /// The text as the fiscal printer can print it: accents dropped from letters ("è" gives
        /// "e") and any character outside printable ASCII left out.
        /// </summary>
        public static string CleanInputPosRev(string text)
        {
            var res = new StringBuilder();
            foreach (var c in text.Normalize(NormalizationForm.FormD))
            {
                if (c >= ' ' && c <= '~')
                {
                    res.Append(c);
                }
            }
            return res.ToString();
        }
    }
}
