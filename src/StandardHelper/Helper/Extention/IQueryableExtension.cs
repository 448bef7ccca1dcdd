using System.Collections.Generic;
using System.Linq;

namespace StandardHelper.Helper.Extention
{
    public static class IQueryableExtension
    {
        /// <summary>True when <paramref name="values"/> holds the value (SQL's IN).</summary>
        public static bool In<T>(this T value, IEnumerable<T> values)
        {
            return values.Contains(value);
        }
    }
}
