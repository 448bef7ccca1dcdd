using System.Drawing;
using System.IO;

namespace Common.Helper.Extention
{
    public static class ByteArrayExtender
    {
        /// <summary>The image in the bytes (PNG, JPEG, ...).</summary>
        public static Bitmap ToBitmap(this byte[] image)
        {
            using (var stream = new MemoryStream(image))
            using (var read = Image.FromStream(stream))
            {
                // A Bitmap read from a stream needs the stream as long as it lives: copy it.
                return new Bitmap(read);
            }
        }
    }
}
