/*
 * Builds a menu button with a rounded, black-bordered panel as its content: a picture fills the
 * space above a black strip holding the caption as wrapped, centred white text. Both constructors
 * turn their image source into a BitmapImage through ImageHelper and pass it to init. init creates
 * the child controls and sets the button's own stretching, colours and size limits.
 */
using Common.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SymeLor.Classes
{
    public class ButtonMenu : Button
    {

        public Label Label { get; set; }
        public TextBlock TextBlock { get; set; }
        public Image Image { get; set; }

        public Border Border { get; set; }
        private DockPanel Panel { get; set; }


        public ButtonMenu(string caption, byte[] img)
        {
            init(caption, ImageHelper.ToBitmapImage(img));
        }

        public ButtonMenu(string caption, System.Drawing.Bitmap img)
        {
            init(caption, ImageHelper.ToBitmapImage(img));
        }

        private void init(string caption, System.Windows.Media.Imaging.BitmapImage img)
        {

            TextBlock = new TextBlock
            {
                Text = caption,
                Foreground = Brushes.White,
                FontSize = 16,
                FontWeight = FontWeights.DemiBold,
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Center,
            };

            // The TextBlock sits inside a Label so the caption gets the label's black background
            // and padding while still wrapping within the stretched width.
            Label = new Label()
            {
                Content = TextBlock,
                Padding = new Thickness(5, 5, 5, 5),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Background = Brushes.Black,
            };

            Image = new Image()
            {
                Source = img,
                Margin = new Thickness(2, 2, 2, 2),

            };

            Panel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            // The label is docked to the bottom before the image is added, so the image becomes
            // the last child. A DockPanel fills its remaining space with its last child by
            // default, so the image takes everything above the caption.
            Panel.Children.Add(Label);
            DockPanel.SetDock(Label, Dock.Bottom);
            Panel.Children.Add(Image);

            Border = new Border() {
                Child = Panel,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10)
            };

            this.Content = Border;
            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.Margin = new Thickness(5, 5, 5, 5);
            this.Background = Brushes.DarkSlateGray;
            // The button stretches inside its container but stops growing at 160 wide and 140
            // high.
            this.MaxHeight = 140;
            this.MaxWidth = 160;

        }
    }
}
