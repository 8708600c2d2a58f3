// Stand-in for the Forms class of Xamarin.Forms.Platform.Android (no Android here): Forms.Init installs the platform
// services Xamarin.Forms needs (runtime platform "Android", the UI thread, timers, animation ticks, OpenUri shown
// by the phone), the system resources provider, and registers the renderers of [assembly: ExportRenderer].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            ElementType = handler;
            RendererType = target;
        }

        internal Type ElementType { get; }

        internal Type RendererType { get; }
    }

    public static class Forms
    {
        /// <summary>The activity given to Init.</summary>
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>The URIs the app opened with Device.OpenUri (the phone shows them), oldest first.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static void Init(Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            if (IsInitialized)
            {
                return;
            }
            // The idiom is always Phone in this stub, unlike Xamarin.Forms on Android, which picks
            // Tablet or Phone from the screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Xamarin.Forms.Platform.Android.Platform.RegisterRenderers(activity.GetType().Assembly);
            IsInitialized = true;
        }

        /// <summary>
        /// The screen sizes and scaling are fixed in this stub, unlike Android, where they come
        /// from the device's display metrics.
        /// </summary>
        private sealed class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private sealed class ResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// The dictionary is empty in this stub, unlike Xamarin.Forms on Android, which fills
            /// it with the Device.Styles text styles, so those keys find no value here.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !UiThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// The theme is always Light in this stub, unlike Android, where it follows the
            /// system's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

            public Ticker CreateTicker() => new UiTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>A line of text is 8 wide per character and 20 high; other views 48 x 48.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
                var size = text != null ? new Size(Math.Min(text.Length * 8, widthConstraint), 20) : new Size(48, 48);
                return new SizeRequest(size);
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    var data = await client.GetByteArrayAsync(uri, cancellationToken);
                    return new MemoryStream(data);
                }
            }

            /// <summary>
            /// This stub throws here, unlike Xamarin.Forms on Android, which returns the app's
            /// isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in");

            public void OpenUriAction(Uri uri)
            {
                lock (OpenedUris)
                {
                    OpenedUris.Add(uri);
                }
            }

            public void QuitApplication() { }

            /// <summary>Runs the callback on the UI thread every interval until it returns false.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                bool stopped = false;
                using (ExecutionContext.SuppressFlow())
                {
                    timer = new Timer(_ => UiThread.PostPeriodic(() =>
                    {
                        if (!stopped && !callback())
                        {
                            stopped = true;
                            timer.Dispose();
                        }
                    }), null, interval, interval);
                }
            }
        }

        /// <summary>Animation frames: every 16 ms on the UI thread while animations run.</summary>
        private sealed class UiTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer()
            {
                using (ExecutionContext.SuppressFlow())
                {
                    timer = new Timer(_ => UiThread.PostPeriodic(() => SendSignals()), null, 16, 16);
                }
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
