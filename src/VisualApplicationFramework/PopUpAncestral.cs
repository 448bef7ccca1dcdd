using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Borderless window sized to its content: MainBorder holds a dock panel whose filling last
    /// child is ControlWrapPanel, where the caller puts its own controls.
    /// </summary>
    public class PopUpAncestral : Window
    {
        /// <summary>
        /// The look of MainBorder is a style, so a style the caller sets on it replaces it.
        /// </summary>
        private static readonly Style _borderStyle = createBorderStyle();

        public PopUpAncestral()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // A large content wraps instead of growing past the screen.
            MaxWidth = SystemParameters.WorkArea.Width;
            MaxHeight = SystemParameters.WorkArea.Height;

            ControlWrapPanel = new WrapPanel { Margin = new Thickness(0, 10, 0, 10) };
            Body = new DockPanel();
            Body.Children.Add(ControlWrapPanel);
            MainBorder = new Border { Child = Body, Style = _borderStyle };
            Content = MainBorder;
        }

        public Border MainBorder { get; }

        public WrapPanel ControlWrapPanel { get; }

        /// <summary>
        /// Parts docked around ControlWrapPanel are inserted before it, so it stays the last child.
        /// </summary>
        protected DockPanel Body { get; }

        private static Style createBorderStyle()
        {
            var style = new Style(typeof(Border));
            style.Setters.Add(new Setter(Border.BackgroundProperty, Brushes.White));
            style.Setters.Add(new Setter(Border.BorderBrushProperty, Brushes.Gray));
            style.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(1)));
            style.Setters.Add(new Setter(Border.PaddingProperty, new Thickness(15)));
            return style;
        }
    }
}
