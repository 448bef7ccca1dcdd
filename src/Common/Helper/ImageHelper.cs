/*
 * Turns image bytes, or a System.Drawing Bitmap, into a frozen WPF BitmapImage. The Bitmap
 * overload saves the picture as PNG in memory and hands those bytes to the byte overload, so both
 * share its null result for missing input and its way of loading.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Common.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// The image in the bytes (PNG, JPEG, ...), frozen so any thread can show it; null when
        /// there are no bytes.
        /// </summary>
        public static BitmapImage ToBitmapImage(this byte[] image)
        {
            if (image == null || image.Length == 0)
            {
                return null;
            }
            var res = new BitmapImage();
            using (var stream = new MemoryStream(image))
            {
                res.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the stream can be disposed at
                // the end of the using block; with a deferred load the image would later read a
                // closed stream.
                res.CacheOption = BitmapCacheOption.OnLoad;
                res.StreamSource = stream;
                res.EndInit();
            }
            res.Freeze();
            return res;
        }

        public static BitmapImage ToBitmapImage(System.Drawing.Bitmap image)
        {
            if (image == null)
            {
                return null;
            }
            using (var stream = new MemoryStream())
            {
                // PNG is lossless, so the pixels reach the byte overload unchanged.
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray().ToBitmapImage();
            }
        }
    }
}
