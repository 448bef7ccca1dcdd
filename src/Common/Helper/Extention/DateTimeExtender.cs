using System;

namespace Common.Helper.Extention
{
    public static class DateTimeExtender
    {
        /// <summary>The date stored as ticks in the database.</summary>
        public static DateTime ToDateTime(this long ticks)
        {
            return new DateTime(ticks);
        }
    }
}
