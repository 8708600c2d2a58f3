using System.Reflection;
using System.Runtime.CompilerServices;
using SymeMex;
using Xunit;

// The app keeps its state in statics (settings, users, the data folder), as on a phone with one app.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SymeMex.Tests
{
    /// <summary>
    /// The phone before the app starts: one data folder for the test run, emptied by Reset, and the platform
    /// classes registered in AppData.DIContainer by XFormsApp.RegisterPlatformIoC.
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
            // XFormsApp's own registration; it uses nothing of the app object, so none is started.
            typeof(SymeMex.UI.XFormsApp).GetMethod("RegisterPlatformIoC", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(RuntimeHelpers.GetUninitializedObject(typeof(SymeMex.UI.XFormsApp)), null);
            Settings.Instance.Load();
            CyveNex.UsersData.Instance.Start();
            return DataFolder;
        }

        /// <summary>Reset, then a user logged in with Remember me on, demo mode and auto-send off.</summary>
        public static string ResetRemembered(string username)
        {
            string data = Reset();
            var user = new CyveNex.User { Id = Guid.NewGuid(), Username = username, EncryptedPassword = "secret", Url = "http://127.0.0.1:9" };
            CyveNex.UsersData.Instance.AddUser(user, true);
            CyveNex.UsersData.Instance.SetLoggedInUser(user.Id);
            Settings.Instance.DemoMode = false;
            Settings.Instance.RememberMe = true;
            Settings.Instance.RememberMeUser = user.Id;
            Settings.Instance.AutoSendResponses = false;
            Settings.Instance.Save();
            return data;
        }
    }
}
