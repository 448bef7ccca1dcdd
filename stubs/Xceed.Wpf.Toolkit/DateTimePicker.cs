// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): its date and time picker, here WPF's
// DatePicker with the Value the till reads and sets.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Value is the chosen date with the time it had before (null when none is chosen);
    /// ValueChanged gives the old and new value.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        private DateTime? _value;
        private DateTimeFormat _format;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public DateTime? Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                {
                    return;
                }
                var old = _value;
                _value = value;
                SelectedDate = value?.Date;
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, value));
            }
        }

        /// <summary>ShortDate shows the date as the current culture writes it briefly.</summary>
        public DateTimeFormat Format
        {
            get { return _format; }
            set
            {
                _format = value;
                SelectedDateFormat = DatePickerFormat.Short;
            }
        }

        /// <summary>Kept for a custom Format; with ShortDate it is not used.</summary>
        public string FormatString { get; set; }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedDate != _value?.Date)
            {
                Value = SelectedDate?.Add(_value?.TimeOfDay ?? TimeSpan.Zero);
            }
        }
    }
}
