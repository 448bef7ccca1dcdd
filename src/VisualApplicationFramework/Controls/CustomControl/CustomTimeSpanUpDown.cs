using System;
using System.Globalization;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A length of time, such as 01:30:00, kept as its ticks in Value; the buttons add or take a
    /// minute.
    /// </summary>
    public class CustomTimeSpanUpDown : NumericUpDown<long>
    {
        public CustomTimeSpanUpDown()
        {
            Increment = TimeSpan.TicksPerMinute;
        }

        protected override string FormatValue(long value)
        {
            return TimeSpan.FromTicks(value).ToString("c", CultureInfo.CurrentCulture);
        }

        protected override bool TryParseValue(string text, out long value)
        {
            var parsed = TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out var time);
            value = time.Ticks;
            return parsed;
        }
    }
}
