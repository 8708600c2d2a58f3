// Stand-in for Mono.Android's Android.App: the application (its context on a data folder given at start,
// package name and version) and the Activity base that MainActivity and the renderers build on.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        private static readonly Application context = new Application();
        private static string dataFolder;

        /// <summary>The app's context; its FilesDir is the data folder.</summary>
        public static Context Context => context;

        /// <summary>The device's data folder (default: a folder under the temp folder).</summary>
        public static string DataFolder
        {
            get { return dataFolder ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "symemex-device"); }
        }

        public static string PackageNameValue { get; set; } = "com.talvefen.symemex";

        public static string VersionName { get; } = "5.0";

        public static int VersionCode { get; } = 50;

        /// <summary>Called by the phone before MainActivity starts: the folder holding the app's files.</summary>
        public static void SetDataFolder(string folder)
        {
            dataFolder = System.IO.Path.GetFullPath(folder);
            System.IO.Directory.CreateDirectory(dataFolder);
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    /// <summary>A screen of the app. The phone drives its life cycle through the public Perform* members.</summary>
    public class Activity : ContextWrapper
    {
        public Activity() { }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;

        public Android.Views.View CurrentFocus { get; set; }

        public Intent Intent { get; set; } = new Intent();

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        public virtual void OnBackPressed() { }

        public virtual void Finish() { IsFinishing = true; }

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformStart() => OnStart();

        public void PerformResume() => OnResume();

        public void PerformPause() => OnPause();

        public void PerformStop() => OnStop();

        public void PerformDestroy() => OnDestroy();

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }
}
