// Stand-in for Mono.Android's Android.Content and Android.Content.PM: the app's context (files folder,
// package name and version, system services) on the device data folder given at start.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string BatteryService = "batterymanager";
        public const string PowerService = "power";

        public virtual Java.IO.File FilesDir
        {
            get
            {
                System.IO.Directory.CreateDirectory(Android.App.Application.DataFolder);
                return new Java.IO.File(Android.App.Application.DataFolder);
            }
        }

        public virtual string PackageName => Android.App.Application.PackageNameValue;

        public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        /// <summary>
        /// Unlike Android, which gives a folder under the app's own
        /// Android/data/&lt;package&gt;/files path, this stub gives the external storage root
        /// itself, or a subfolder of it named by type.
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Android.OS.Environment.ExternalStorageDirectory;
            var file = string.IsNullOrEmpty(type) ? dir : new Java.IO.File(dir, type);
            file.Mkdirs();
            return file;
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case BatteryService: return new Android.OS.BatteryManager();
                case PowerService: return new Android.OS.PowerManager();
                default: return null;
            }
        }
    }

    /// <summary>
    /// Unlike Android's ContextWrapper, which passes calls on to a base context, this stub holds no
    /// base context.
    /// </summary>
    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object { }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        KeyboardHidden = 32,
        ScreenSize = 1024,
        UiMode = 512,
        ScreenLayout = 256,
        SmallestScreenSize = 2048
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    /// <summary>Answers for the one installed package: the app, with the version given at start.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>Features the device has (a microphone and a camera unless the phone removes them).</summary>
        public static readonly HashSet<string> Features = new HashSet<string> { "android.hardware.microphone", "android.hardware.camera" };

        /// <summary>
        /// The flags are ignored here; in Android they ask for extra fields, such as activities or
        /// signatures, that this PackageInfo lacks.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != Android.App.Application.PackageNameValue)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = Android.App.Application.VersionName,
                VersionCode = Android.App.Application.VersionCode
            };
        }

        public bool HasSystemFeature(string name) => Features.Contains(name);

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
