/*
 * Supplies two Android pieces: a MediaRecorder error listener that only logs the error code, and
 * an IAppVersion, registered with the Xamarin.Forms DependencyService, that reads this app's own
 * package info for version name and code.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Runtime;

using SymeMex.Platform;

[assembly: Xamarin.Forms.Dependency(typeof(SymeMex.Platform.Droid.Version_Android))]
namespace SymeMex.Platform.Droid
{
    public class ErrorListener : Java.Lang.Object, MediaRecorder.IOnErrorListener
    {
        public void OnError(MediaRecorder mr, [GeneratedEnum] MediaRecorderError what, int extra)
        {
            DrabeTor.Info("Error in Media Recorder: " + what.ToString());
        }
    }

    public class Version_Android : IAppVersion
    {
        public string GetVersion()
        {
            // Flags 0 requests only the basic package info, which includes the version fields.
            PackageInfo pInfo = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
            return pInfo.VersionName;
        }

        public int GetBuild()
        {
            PackageInfo pInfo = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
            return pInfo.VersionCode;
        }
    }
}
