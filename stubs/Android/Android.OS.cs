// Stand-in for Mono.Android's Android.OS: the device's build fields, external storage under the device
// data folder, and a battery/power state the phone sets (BatteryManager.Level/Charging, PowerManager.PowerSaveMode).
using System;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33
    }

    /// <summary>The device's build fields; the phone may set them before start.</summary>
    public static class Build
    {
        public static string Board { get; set; } = "standin";
        public static string Brand { get; set; } = "StandIn";
        public static string Device { get; set; } = "standin_phone";
        public static string Fingerprint { get; set; } = "StandIn/standin_phone/standin:13/TQ3A/1:user/release-keys";
        public static string Host { get; set; } = System.Environment.MachineName;
        public static string Id { get; set; } = "TQ3A";
        public static string Manufacturer { get; set; } = "StandIn";
        public static string Model { get; set; } = "Phone Stand-in";

        public static class VERSION
        {
            public static string Release { get; set; } = "13";
            public static string Incremental { get; set; } = "1";
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public sealed class Bundle : Java.Lang.Object { }

    /// <summary>External storage: the folder "sdcard" inside the device data folder.</summary>
    public static class Environment
    {
        public const string MediaMounted = "mounted";

        public static string DirectoryPictures => "Pictures";

        /// <summary>"mounted" unless the phone unmounts the card.</summary>
        public static string ExternalStorageState { get; set; } = MediaMounted;

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = new Java.IO.File(System.IO.Path.Combine(Android.App.Application.DataFolder, "sdcard"));
                dir.Mkdirs();
                return dir;
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(ExternalStorageDirectory, type);
        }
    }

    public enum BatteryProperty
    {
        ChargeCounter = 1,
        CurrentNow = 2,
        CurrentAverage = 3,
        Capacity = 4
    }

    /// <summary>The battery; Level (0-100) and Charging are set by the phone.</summary>
    public class BatteryManager : Java.Lang.Object
    {
        public static int Level { get; set; } = 100;

        public static bool Charging { get; set; } = true;

        public bool IsCharging => Charging;

        public int GetIntProperty(int id) => id == (int)BatteryProperty.Capacity ? Level : 0;
    }

    public class PowerManager : Java.Lang.Object
    {
        public static bool PowerSaveMode { get; set; }

        public bool IsPowerSaveMode => PowerSaveMode;
    }
}
