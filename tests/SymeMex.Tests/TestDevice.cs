using Microsoft.Extensions.DependencyInjection;
using SymeMex;
using SymeMex.Platform;
using Xunit;

// The app keeps its state in statics (settings, users, the data folder), as on a phone with one app.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SymeMex.Tests
{
    /// <summary>
    /// The phone before the app starts: one data folder for the test run, emptied by Reset, and the platform
    /// classes registered in AppData.DIContainer as XFormsApp.RegisterPlatformIoC registers them.
    /// </summary>
    public static class TestDevice
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "symemex-tests-" + Environment.ProcessId);

        public static string Reset()
        {
            if (Directory.Exists(DataFolder))
            {
                foreach (string dir in Directory.GetDirectories(DataFolder))
                    Directory.Delete(dir, true);
                foreach (string file in Directory.GetFiles(DataFolder))
                    File.Delete(file);
            }
            Directory.CreateDirectory(DataFolder);
            Android.App.Application.SetDataFolder(DataFolder);
            IServiceCollection services = new ServiceCollection();
            services.AddSingleton<IAppVersion, Platform.Droid.Version_Android>();
            services.AddSingleton<Branding.IBrand, Branding.Snap>();
            services.AddSingleton<INetwork, Platform.Droid.Network>();
            services.AddSingleton<IDevice, Platform.Droid.Device>();
            services.AddSingleton<IBattery, Platform.Droid.Battery>();
            services.AddSingleton<IOrientationService, Platform.Droid.OrientationAndroid>();
            services.AddSingleton<IAudioService, Platform.Droid.AudioService>();
            services.AddSingleton<IKeyboardHelper, Platform.Droid.KeyboardHelper>();
            AppData.DIContainer = services.BuildServiceProvider();
            Settings.Instance.Load();
            CyveNex.UsersData.Instance.Start();
            return DataFolder;
        }
    }
}
