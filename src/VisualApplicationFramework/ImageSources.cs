using System.IO;
using System.Windows.Media.Imaging;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Turns the images the windows receive (resource bytes, bitmaps) into WPF image sources.
    /// </summary>
    internal static class ImageSources
    {
        public static BitmapImage FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            var image = new BitmapImage();
            using (var stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        public static BitmapImage FromBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return FromBytes(stream.ToArray());
            }
        }
    }
}
