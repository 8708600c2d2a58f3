/*
 * These tests drive the settings, server address and sync view models directly after a Reset and
 * check the values written to Settings. One test also uses the phone UI to see an address with
 * another scheme refused.
 */
using Android.OS;
using SymeMex.Localisation;
using SymeMex.Models;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SymeMex.Tests
{
    public class ViewModelTests
    {
        /// <summary>
        /// A bare host gets https and the service path, while an http address keeps its scheme and
        /// gets the path completed. In both cases only the scheme, host and port are shown again.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1:5000", "https://127.0.0.1:5000/CyveNexServer/WebServiceSurveys.asmx", "https://127.0.0.1:5000")]
        [InlineData("http://127.0.0.1:5000/CyveNexServer/", "http://127.0.0.1:5000/CyveNexServer/WebServiceSurveys.asmx", "http://127.0.0.1:5000")]
        public void OwnServerAddressIsStoredWithTheServicePath(string typed, string stored, string shown)
        {
            TestDevice.Reset();
            var setUrl = new SetURLViewModel { UseOwnServer = true, URL = typed };

            Assert.True(setUrl.Save());

            Assert.Equal(stored, Settings.Instance.Url);
            Assert.False(Settings.Instance.UseSubsServer);
            // A new view model loads the saved Url and shows the address without the service path.
            var reopened = new SetURLViewModel();
            reopened.Load();
            Assert.Equal((true, shown), (reopened.UseOwnServer, reopened.URL));
        }

        [Fact]
        public void SetUrlPageRefusesAnAddressWithAnotherScheme()
        {
            var phone = new Phone.Device();
            phone.Start(TestDevice.Reset());
            // The finally block stops the phone even when an assertion fails.
            try
            {
                phone.Command("tap buttonLogin");
                phone.Command("tap Set URL");
                phone.Command("toggle swUseOwnServer");
                phone.Command("type txtUrl ftp://127.0.0.1");
                phone.Command("tap OK");

                // Answering Yes brings up the invalid-address message, and Settings.Instance.Url
                // stays empty.
                Assert.Contains(Resources.SetURLInvalidURL, phone.Command("answer Yes"));
                Assert.Equal(string.Empty, Settings.Instance.Url);
            }
            finally
            {
                phone.Stop();
            }
        }

        [Fact]
        public void SettingsPageSavesValidValues()
        {
            TestDevice.Reset();
            var settings = new SettingsViewModel();
            settings.LoadDetails();
            settings.AutoSyncTime = "30";
            settings.IdleTimeout = "5";
            settings.EnableAppTimeout = false;

            Assert.True(settings.SaveAllSettings());

            // Reloading reads the values back from storage, so the assertion checks what was saved
            // and not the in-memory values.
            Settings.Instance.Load();
            Assert.Equal((30, 5, false), (Settings.Instance.AutoSyncTime, Settings.Instance.IdleTimeout, Settings.Instance.EnableAppTimeout));
        }

        [Fact]
        public void AutoSyncNeedsAutoSendAndBatteryAboveTheSetting()
        {
            TestDevice.Reset();
            var sync = new SyncViewModel();
            Settings.Instance.BatteryPercent = 40;
            Settings.Instance.AutoSendResponses = true;

            // The battery must be above BatteryPercent: 40 fails and 41 passes, and either way
            // auto-send must be on.
            BatteryManager.Level = 40;
            Assert.False(sync.CanAutoSync());
            BatteryManager.Level = 41;
            Assert.True(sync.CanAutoSync());
            Settings.Instance.AutoSendResponses = false;
            Assert.False(sync.CanAutoSync());
            // BatteryManager.Level is static, so it is set back to 100 for the tests that follow.
            BatteryManager.Level = 100;
        }
    }
}
