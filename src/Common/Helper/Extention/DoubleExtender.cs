using System;

namespace Common.Helper.Extention
{
    public static class DoubleExtender
    {
        /// <summary>The nearest whole number (a half goes to the even one).</summary>
        public static int ToInt(this double value)
        {
            return Convert.ToInt32(value);
        }
    }
}
