// Stand-in for VirtualKeyboard.Wpf (not served by NuGet): what the on-screen keyboard is typing
// into, and how.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using VirtualKeyboard.Wpf.Keyboards;

namespace VirtualKeyboard.Wpf.Helpers.TouchScreenKeyboard
{
    /// <summary>
    /// The state of the on-screen keyboard: the control and property it writes into and whether
    /// capitals are on. There is one, shared by the whole program.
    /// </summary>
    public class KeyboardRawInput
    {
        private UIElement _target;
        private PropertyInfo _property;
        private KeyboardWindow _window;

        private KeyboardRawInput()
        {
        }

        public static KeyboardRawInput Instance { get; } = new KeyboardRawInput();

        internal bool Capitals { get; set; }

        /// <summary>Forgets the control typed into, turns capitals off and closes the keyboard.</summary>
        public void ResetState()
        {
            _target = null;
            _property = null;
            Capitals = false;
            _window?.Close();
        }

        /// <summary>
        /// Shows a new keyboard over the control's window. A keyboard left open is closed first,
        /// since a dialog opened after it leaves it disabled.
        /// </summary>
        internal void Open(UIElement target, PropertyInfo property)
        {
            _window?.Close();
            _target = target;
            _property = property;
            _window = new KeyboardWindow { Owner = Window.GetWindow(target) };
            _window.Closed += closed;
            _window.Show();
        }

        internal void Type(string key)
        {
            if (_target != null)
            {
                write(read() + (Capitals ? key.ToUpper(CultureInfo.CurrentCulture) : key));
            }
        }

        internal void Backspace()
        {
            var text = _target == null ? null : read();
            if (!string.IsNullOrEmpty(text))
            {
                write(text.Substring(0, text.Length - 1));
            }
        }

        private string read()
        {
            return (string)_property.GetValue(_target) ?? "";
        }

        private void write(string text)
        {
            _property.SetValue(_target, text);
            if (_target is TextBox textBox)
            {
                textBox.CaretIndex = text.Length;
            }
        }

        private void closed(object sender, EventArgs e)
        {
            if (sender == _window)
            {
                _window = null;
                _target = null;
                _property = null;
                Capitals = false;
            }
        }
    }
}
