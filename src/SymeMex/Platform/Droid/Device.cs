using System;
using Android.App;
using Android.OS;

namespace SymeMex.Platform.Droid
{
    /// <summary>
    /// The Android device: its data folder is the app's files folder, and its name and OS version come
    /// from the Build fields.
    /// </summary>
    public class Device : IDevice
    {
        public DeviceType GetDeviceType()
        {
            return DeviceType.Android;
        }

        public string GetDeviceName()
        {
            return Build.Manufacturer + " " + Build.Model;
        }

        public string DataFolder()
        {
            return Application.Context.FilesDir.AbsolutePath;
        }

        public int GetOSVersionNumber()
        {
            return (int)Build.VERSION.SdkInt;
        }

        public string GetOSVersionName()
        {
            return "Android " + Build.VERSION.Release;
        }

        /// <summary>
        /// Width of the screen in device-independent units.
        /// </summary>
        public int GetDeviceWidth()
        {
            return (int)Xamarin.Forms.Device.Info.ScaledScreenSize.Width;
        }
    }
}
