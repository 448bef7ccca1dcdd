using System.Collections.Generic;

namespace Common.Helper.Extention
{
    public static class EnumerableExtender
    {
        /// <summary>The values joined by the separator ("1,5,7"): the reverse of ToArrayable.</summary>
        public static string ToStringable<T>(this IEnumerable<T> values, char separator)
        {
            return string.Join(separator.ToString(), values);
        }
    }
}
