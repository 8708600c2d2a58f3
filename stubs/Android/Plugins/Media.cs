// Stand-in for the Plugin.Media package (not served by NuGet). The camera writes a real JPEG (a generated
// picture) to the app's external pictures folder under StoreCameraMediaOptions.Directory/Name; the gallery
// picks the newest image in CrossMedia.GalleryFolder (<data folder>/Pictures).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public bool SaveToAlbum { get; set; }

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        /// <summary>The device's photo gallery folder.</summary>
        public static string GalleryFolder => Path.Combine(Android.App.Application.DataFolder, "Pictures");

        /// <summary>Whether the device has a camera (set by the phone).</summary>
        public static bool CameraAvailable { get; set; } = true;
    }

    internal sealed class MediaImplementation : IMedia
    {
        private static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable => CrossMedia.CameraAvailable;

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable)
            {
                throw new NotSupportedException("No camera");
            }
            string folder = Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path;
            if (!string.IsNullOrWhiteSpace(options?.Directory))
            {
                folder = Path.Combine(folder, options.Directory);
            }
            Directory.CreateDirectory(folder);
            string name = string.IsNullOrWhiteSpace(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") : options.Name;
            if (!name.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
            {
                name += ".jpg";
            }
            string path = Path.Combine(folder, name);
            // PhotoSize and CompressionQuality are ignored: the photo is always written at
            // WritePhoto's fixed size with JPEG quality 90, where the plugin resizes and
            // compresses by them.
            WritePhoto(path, options?.DefaultCamera == CameraDevice.Front);

            if (options != null && options.SaveToAlbum)
            {
                Directory.CreateDirectory(CrossMedia.GalleryFolder);
                File.Copy(path, Path.Combine(CrossMedia.GalleryFolder, name), true);
            }
            return Task.FromResult(new MediaFile(path));
        }

        /// <summary>The newest image of the gallery, or null (the user cancelled) when it has none.</summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            // Options are ignored and no picker is shown: the newest image by last write time,
            // searched in subfolders too, is returned at once, where the plugin lets the user
            // choose.
            MediaFile picked = null;
            if (Directory.Exists(CrossMedia.GalleryFolder))
            {
                var newest = new DirectoryInfo(CrossMedia.GalleryFolder).EnumerateFiles("*", SearchOption.AllDirectories)
                    .Where(f => imageExtensions.Contains(f.Extension.ToLowerInvariant()))
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .FirstOrDefault();
                if (newest != null)
                {
                    picked = new MediaFile(newest.FullName);
                }
            }
            return Task.FromResult(picked);
        }

        /// <summary>A 4:3 camera picture: a sky-to-ground gradient with a sun, its colours varied by the time.</summary>
        private static void WritePhoto(string path, bool front)
        {
            int width = front ? 1280 : 2048, height = front ? 960 : 1536;
            var rnd = new Random();
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            {
                using (var sky = new SKPaint())
                {
                    sky.Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, height),
                        new[] { new SKColor(90, 150, (byte)rnd.Next(200, 255)), new SKColor(70, (byte)rnd.Next(110, 160), 60) }, SKShaderTileMode.Clamp);
                    canvas.DrawRect(0, 0, width, height, sky);
                }
                using (var sun = new SKPaint { Color = new SKColor(255, 220, 80), IsAntialias = true })
                {
                    canvas.DrawCircle(rnd.Next(width / 8, width * 7 / 8), height / 4f, height / 10f, sun);
                }
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
            }
        }
    }
}
