// Stand-in for Xceed.Wpf.Toolkit (not served by NuGet): the base of its number boxes, a text box
// with an up and a down button, made here from what the till asks of IntegerUpDown and
// DoubleUpDown.
using System;
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A number typed in a box or stepped by Increment with the buttons. Value is null while the
    /// box is empty; typed text counts as soon as it reads as a number, and Minimum and Maximum
    /// bound it. ValueChanged gives the old and new value (T or null).
    /// </summary>
    public abstract class NumericUpDown<T> : UserControl where T : struct, INumber<T>
    {
        private readonly TextBox _text;
        private T? _value;
        private T? _minimum;
        private T? _maximum;
        private bool _showing;

        protected NumericUpDown()
        {
            MinWidth = 100;
            _text = new TextBox
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            _text.TextChanged += (sender, e) => readText();
            _text.LostKeyboardFocus += (sender, e) => showValue();

            var up = new RepeatButton { Content = "\u25B2", Focusable = false };
            up.Click += (sender, e) => step(Increment);
            var down = new RepeatButton { Content = "\u25BC", Focusable = false };
            down.Click += (sender, e) => step(-Increment);
            var buttons = new UniformGrid { Rows = 2, Width = 30 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);

            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public T? Value
        {
            get { return _value; }
            set { setValue(value, true); }
        }

        public T? Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                setValue(_value, true);
            }
        }

        public T? Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                setValue(_value, true);
            }
        }

        public T Increment { get; set; } = T.One;

        protected virtual string FormatValue(T value)
        {
            return value.ToString(null, CultureInfo.CurrentCulture);
        }

        protected virtual bool TryParseValue(string text, out T value)
        {
            return T.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }

        private void step(T by)
        {
            setValue((_value ?? T.Zero) + by, true);
        }

        private void readText()
        {
            if (_showing)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(_text.Text))
            {
                setValue(null, false);
            }
            else if (TryParseValue(_text.Text.Trim(), out var value))
            {
                setValue(value, false);
            }
        }

        private void setValue(T? value, bool show)
        {
            if (value.HasValue && _minimum.HasValue && value.Value < _minimum.Value)
            {
                value = _minimum;
            }
            if (value.HasValue && _maximum.HasValue && value.Value > _maximum.Value)
            {
                value = _maximum;
            }
            var old = _value;
            _value = value;
            if (show)
            {
                showValue();
            }
            if (!Nullable.Equals(old, value))
            {
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, value));
            }
        }

        private void showValue()
        {
            _showing = true;
            _text.Text = _value.HasValue ? FormatValue(_value.Value) : "";
            _showing = false;
        }
    }
}
