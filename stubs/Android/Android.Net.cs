// Stand-in for Mono.Android's Android.Net: Uri over file paths/URLs and the connectivity state the phone
// sets (ConnectivityManager.Connected).
using System;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string uriString;

        private Uri(string uriString) { this.uriString = uriString; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        /// <summary>The path: for a file uri the file's path on the device.</summary>
        public string Path
        {
            get
            {
                if (uriString.StartsWith("file://", StringComparison.Ordinal))
                {
                    return uriString.Substring("file://".Length);
                }
                return System.Uri.TryCreate(uriString, UriKind.Absolute, out var u) ? u.AbsolutePath : uriString;
            }
        }

        public override string ToString() => uriString;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => ConnectivityManager.Connected;

    }

    /// <summary>The device's network; Connected is set by the phone (default: connected).</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public static bool Connected { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => Connected ? new NetworkInfo() : null;
    }
}
