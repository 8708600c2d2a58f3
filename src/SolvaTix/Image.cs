using System;
using System.IO;
using Android.Graphics;

namespace SolvaTix
{
    /// <summary>
    /// Resizes an image file so that its longer side is at most maxPixels, keeping its aspect ratio.
    /// </summary>
    public class Image : IImage, IDisposable
    {
        /// <summary>
        /// JPEG quality of a resized photo.
        /// </summary>
        private const int Quality = 90;

        private Bitmap _bitmap;

        /// <summary>
        /// Returns false, writing nothing, when the file is no image or already fits, so the caller copies
        /// it as it is. A PNG (a signature) stays a PNG; any other image is saved as a JPEG.
        /// </summary>
        public bool ResizeAndSave(string originalPath, int maxPixels, string newPath)
        {
            // Reads the size only, so a large photo is not decoded at full size.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(originalPath, options);

            int longest = Math.Max(options.OutWidth, options.OutHeight);
            if (longest <= 0 || longest <= maxPixels)
            {
                return false;
            }

            double scale = (double)maxPixels / longest;
            int width = Math.Max(1, (int)Math.Round(options.OutWidth * scale));
            int height = Math.Max(1, (int)Math.Round(options.OutHeight * scale));

            // Decodes at the largest power-of-two reduction that still covers the new size.
            int sampleSize = 1;
            while (options.OutWidth / (sampleSize * 2) >= width && options.OutHeight / (sampleSize * 2) >= height)
            {
                sampleSize *= 2;
            }

            _bitmap = BitmapFactory.DecodeFile(originalPath, new BitmapFactory.Options { InSampleSize = sampleSize });
            if (_bitmap == null)
            {
                return false;
            }

            Bitmap.CompressFormat format = "image/png".Equals(options.OutMimeType, StringComparison.OrdinalIgnoreCase)
                ? Bitmap.CompressFormat.Png
                : Bitmap.CompressFormat.Jpeg;

            using (Bitmap scaled = Bitmap.CreateScaledBitmap(_bitmap, width, height, true))
            using (FileStream stream = File.Create(newPath))
            {
                return scaled.Compress(format, Quality, stream);
            }
        }

        public void Dispose()
        {
            if (_bitmap != null)
            {
                _bitmap.Recycle();
                _bitmap.Dispose();
                _bitmap = null;
            }
        }
    }
}
