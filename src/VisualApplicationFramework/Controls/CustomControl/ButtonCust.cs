using System.Windows.Controls;
using Common.Helper;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A button that keeps its icon and caption (null when it has none), so they can be resized
    /// or changed after it is built.
    /// </summary>
    public class ButtonCust : Button
    {
        public Image Image { get; set; }
        public Label Label { get; set; }

        /// <summary>Any value the caller keeps with the button, such as the account it opens.</summary>
        public object Data { get; set; }

        public void ChangeImageButton(System.Drawing.Bitmap image)
        {
            if (Image != null)
            {
                Image.Source = ImageHelper.ToBitmapImage(image);
            }
        }
    }
}
