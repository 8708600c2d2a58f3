// Stand-in for Mono.Android's Android.Graphics: bitmaps decoded, scaled and compressed for real through
// SkiaSharp, plus the rectangles/canvas the web view's drawing uses.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>
    /// Bitmap holds an SKBitmap that Recycle and Dispose free, and BitmapFactory decodes through an
    /// SKCodec, then resizes by the sample size; Rect, Paint and Canvas carry only data.
    /// </summary>
    public class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class Paint : Java.Lang.Object { }

    /// <summary>A canvas of a given visible area (ClipBounds).</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas(Rect clipBounds) { ClipBounds = clipBounds; }

        public Rect ClipBounds { get; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Native { get; private set; }

        internal Bitmap(SKBitmap native) { Native = native; }

        public int Width => Native.Width;

        public int Height => Native.Height;

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            var scaled = src.Native.Resize(new SKImageInfo(dstWidth, dstHeight, src.Native.ColorType, src.Native.AlphaType), sampling);
            return scaled == null ? null : new Bitmap(scaled);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
            using (var data = Native.Encode(skFormat, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
            Native?.Dispose();
            Native = null;
        }

        protected override void Dispose(bool disposing)
        {
            Recycle();
            base.Dispose(disposing);
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize;
            public int OutWidth;
            public int OutHeight;
            public string OutMimeType;
        }

        /// <summary>Decodes an image file; with InJustDecodeBounds only the size is read and null returned.
        /// Returns null when the file is not an image.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            using (var codec = SKCodec.Create(pathName))
            {
                if (codec == null)
                {
                    return null;
                }
                // The sample size is used exactly as given, while Android rounds it down to the
                // nearest power of two.
                int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
                if (opts != null)
                {
                    // The size is divided by the sample size even when only the bounds are read;
                    // Android then reports the full, unscaled size.
                    opts.OutWidth = codec.Info.Width / sample;
                    opts.OutHeight = codec.Info.Height / sample;
                    opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                    if (opts.InJustDecodeBounds)
                    {
                        return null;
                    }
                }
                var full = SKBitmap.Decode(codec);
                if (full == null)
                {
                    return null;
                }
                if (sample == 1)
                {
                    return new Bitmap(full);
                }
                var info = new SKImageInfo(Math.Max(1, full.Width / sample), Math.Max(1, full.Height / sample), full.ColorType, full.AlphaType);
                var sampled = full.Resize(info, new SKSamplingOptions(SKFilterMode.Linear));
                full.Dispose();
                return new Bitmap(sampled);
            }
        }

    }
}
