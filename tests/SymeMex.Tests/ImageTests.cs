/*
 * Checks that photos taken through the media plugin are either shrunk or copied unchanged by
 * FileSelection.ImageResizeAndCopy. Each test takes a fresh photo and writes the result into a new
 * temporary folder. It then compares the two files, either by the image bounds that SizeOf reads
 * or byte for byte. The constructor resets the test device before every test, because xUnit builds
 * a new instance for each one.
 */
using Android.Graphics;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xunit;

namespace SymeMex.Tests
{
    /// <summary>
    /// Photos attached to a survey go through FileSelection.ImageResizeAndCopy (SolvaTix.Image).
    /// </summary>
    public class ImageTests
    {
        public ImageTests()
        {
            TestDevice.Reset();
        }

        /// <summary>
        /// Reads only the image header. With InJustDecodeBounds set, DecodeFile fills in the width,
        /// height and MIME type without decoding any pixels.
        /// </summary>
        internal static (int Width, int Height, string Mime) SizeOf(string path)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(path, options);
            return (options.OutWidth, options.OutHeight, options.OutMimeType);
        }

        [Fact]
        public async Task CameraPhotoIsResizedToTheBoundKeepingItsAspect()
        {
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "Tests", Name = Guid.NewGuid().ToString() });
            string attached = System.IO.Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.jpg");

            FileSelection.ImageResizeAndCopy(photo.Path, attached, ImageSize.Small, out _);

            var original = SizeOf(photo.Path);
            var resized = SizeOf(attached);
            // The longer side must equal the Small bound. For a bound B, a 4000×3000 photo must
            // come out B wide.
            Assert.Equal((int)ImageSize.Small, Math.Max(resized.Width, resized.Height));
            // Aspect ratios are compared to two decimal places, which absorbs the rounding of
            // sides to whole pixels.
            Assert.Equal((double)original.Width / original.Height, (double)resized.Width / resized.Height, 2);
            Assert.Equal("image/jpeg", resized.Mime);
        }

        [Fact]
        public async Task PhotoWithinTheBoundIsCopiedUnchanged()
        {
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "Tests", Name = Guid.NewGuid().ToString() });
            string attached = System.IO.Path.Combine(Directory.CreateTempSubdirectory().FullName, "photo.jpg");

            FileSelection.ImageResizeAndCopy(photo.Path, attached, ImageSize.Original, out _);

            // With ImageSize.Original the file must not be re-encoded, so the copy has to match
            // the source byte for byte.
            Assert.Equal(File.ReadAllBytes(photo.Path), File.ReadAllBytes(attached));
        }
    }
}
