// Stand-in for VirtualKeyboard.Wpf (not served by NuGet): the keyboard itself, a small window at
// the bottom of the screen.
using System.Windows;
using System.Windows.Controls;
using VirtualKeyboard.Wpf.Helpers.TouchScreenKeyboard;

namespace VirtualKeyboard.Wpf.Keyboards
{
    /// <summary>
    /// Keys for digits, letters and a few signs, with capitals, space, delete and close; each
    /// key goes to KeyboardRawInput.
    /// </summary>
    internal class KeyboardWindow : Window
    {
        private static readonly string[] Rows = { "1234567890", "qwertyuiop", "asdfghjkl'", "zxcvbnm,.-" };

        public KeyboardWindow()
        {
            Title = "Tastiera";
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowActivated = false;
            ShowInTaskbar = false;
            Topmost = true;

            var input = KeyboardRawInput.Instance;
            var keys = new StackPanel { Margin = new Thickness(4) };
            foreach (var row in Rows)
            {
                var line = addRow(keys);
                foreach (var key in row)
                {
                    var text = key.ToString();
                    addKey(line, text, 56).Click += (sender, e) => input.Type(text);
                }
            }
            var last = addRow(keys);
            addKey(last, "Maiusc", 112).Click += (sender, e) => input.Capitals = !input.Capitals;
            addKey(last, "Spazio", 280).Click += (sender, e) => input.Type(" ");
            addKey(last, "\u232B", 112).Click += (sender, e) => input.Backspace();
            addKey(last, "Chiudi", 112).Click += (sender, e) => input.ResetState();
            Content = keys;

            // Placed once its size is known: centred at the bottom of the work area.
            SizeChanged += (sender, e) =>
            {
                var area = SystemParameters.WorkArea;
                Left = area.Left + (area.Width - ActualWidth) / 2;
                Top = area.Bottom - ActualHeight;
            };
        }

        private static StackPanel addRow(StackPanel keys)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            keys.Children.Add(row);
            return row;
        }

        private static Button addKey(StackPanel row, string text, double width)
        {
            var key = new Button { Content = text, Width = width, Height = 56, FontSize = 22, Margin = new Thickness(2), Focusable = false };
            row.Children.Add(key);
            return key;
        }
    }
}
