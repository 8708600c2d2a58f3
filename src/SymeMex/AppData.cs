/*
 * Gives the rest of the app static access to platform and branding services held in one
 * dependency-injection container. Each property asks the container again on every read, so nothing
 * is cached here and each value comes from the registered service at that moment.
 */
using SymeMex.Branding;
using SymeMex.Platform;
using Microsoft.Extensions.DependencyInjection;

namespace SymeMex
{
    /// <summary>
    /// Holds app data details
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// Must be assigned before any property below is read, since every property resolves
        /// through it. GetRequiredService throws when the requested service was never registered.
        /// </summary>
        public static ServiceProvider DIContainer;
        public static DeviceType Platform => DIContainer.GetRequiredService<SymeMex.Platform.IDevice>().GetDeviceType();
        public static int OSVersion => DIContainer.GetRequiredService<SymeMex.Platform.IDevice>().GetOSVersionNumber();
        public static string DataFolder => DIContainer.GetRequiredService<SymeMex.Platform.IDevice>().DataFolder();
        public static string Version => DIContainer.GetRequiredService<SymeMex.Platform.IAppVersion>().GetVersion();
        public static int Build => DIContainer.GetRequiredService<SymeMex.Platform.IAppVersion>().GetBuild();
        public static SymeMex.Platform.IBattery Battery => DIContainer.GetRequiredService<SymeMex.Platform.IBattery>();
        public static SymeMex.Platform.IDevice Device => DIContainer.GetRequiredService<SymeMex.Platform.IDevice>();
        public static SymeMex.Platform.INetwork Network => DIContainer.GetRequiredService<SymeMex.Platform.INetwork>();
        public static SymeMex.Platform.IAudioService AudioService => DIContainer.GetRequiredService<SymeMex.Platform.IAudioService>();
        public static SymeMex.Platform.IKeyboardHelper KeyboardHelper => DIContainer.GetRequiredService<SymeMex.Platform.IKeyboardHelper>();
        public static SymeMex.Branding.IBrand Branding => DIContainer.GetRequiredService<SymeMex.Branding.IBrand>();
    }


}
