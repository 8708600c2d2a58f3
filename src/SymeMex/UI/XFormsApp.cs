using Android.Util;
using Microsoft.Extensions.DependencyInjection;
using SymeMex.Models;
using SymeMex.Platform;
using SymeMex.Platform.Droid;
using CyveNex;
using static SolvaTix.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    public class XFormsApp : Xamarin.Forms.Application
    {
        public static bool MenuIsPresented;

        public bool Starting = false;

        public static NavigationPage NavigationPage { get; private set; }

        public static bool ShowingLoginPage { get; set; }

        /// <summary>
        /// Event handler for Locator.Sync.StartAutoSync.
        /// </summary>
        private void OnStartAutoSync(object sender, System.EventArgs e)
        {
            TryAutoSync();
        }

        private void TryAutoSync()
        {
            if (Locator.Sync.CanAutoSync())
                Locator.Sync.SyncCommand.Execute(Locator.Sync);
        }

        public XFormsApp()
        {
            // The DI container is built first, before any page or view model is constructed, so
            // services are available to them.
            RegisterPlatformIoC();

            Resources = new ResourceDictionary();
            Resources.MergedDictionaries.Add(new Styles());

            Resources.Add("InvertBoolConverter", new InvertBoolConverter());
            Resources.Add("Locator", new ViewModelLocator());

            Settings.Instance.Load();
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(this, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // MainPage must point at the survey list before the login checks below, which only
            // replace it when login is required.
            SetMasterDetail();

            // Sync raises this event to request an automatic sync; the sync only runs if
            // CanAutoSync allows it.
            Locator.Sync.StartAutoSync += OnStartAutoSync;

            ShowingLoginPage = false;

            // Always make sure we create the SurveyManager and its directories as they
            // are required by all of the UI pages
            SurveyManager.Instance.Initialise();

            // DemoMode without RememberMe falls through to the else branch with MainPage still set
            // to the survey list, so demo users skip login entirely.
            if (!Settings.Instance.DemoMode && !Settings.Instance.RememberMe)
            {
                DrabeTor.Info("App Startup: RememberMe  not enabled. Going to Login page.");
                MainPage = GetLoginPage();
            }
            else
            {
                if (Settings.Instance.RememberMe)
                {
                    // On success MainPage is left as the survey list set by SetMasterDetail.
                    if (Locator.Login.RetrieveLogin())
                        DrabeTor.Info("App Startup: RememberMe  enabled and login retrieved from Settings. Going straight to Survey List.");
                    else
                    {
                        DrabeTor.Info("App Startup: RememberMe  enabled but cannot retrieve login details. Going to Login page.");
                        MainPage = GetLoginPage();
                    }
                }
            }
        }

        /// <summary>
        /// Each call returns a new navigation stack, separate from the shared NavigationPage.
        /// </summary>
        public static Page GetLoginPage()
        {
            return new NavigationPage(new Login())
            {
                BarBackgroundColor = Color.FromHex("#37373E"),
                BarTextColor = Color.White,
            };
        }

        /// <summary>
        /// Builds the shared NavigationPage rooted at the survey list; RestoreSavedState and
        /// PowerUp both rely on it existing.
        /// </summary>
        public void SetMasterDetail()
        {
            NavigationPage = new NavigationPage(new SelectSurveyUI())
            {
                BarBackgroundColor = Color.FromHex("#37373E"),
                BarTextColor = Color.White,
            };

            MainPage = NavigationPage;
        }

        public int TickCount { get; private set; }

        /// <summary>
        /// This is called just before we move to the background application state.
        /// Records the time of going to sleep and stops the survey timer.
        /// </summary>
        protected override void OnSleep()
        {
            DrabeTor.Info("Interviewer Going to Sleep:" + GetType().ToString());
            // Stored in whole seconds so PowerUp can subtract it from the current tick count in
            // the same unit. Environment.TickCount is milliseconds since boot and wraps, so after
            // a wrap the elapsed value can be negative and the timeout check fails.
            TickCount = (System.Environment.TickCount / 1000);
            // Paused here and restarted in PowerUp only when the user is not sent back to log in.
            Locator.Survey.TryStopTimer();
            Locator.Survey.SaveState();
            base.OnSleep();
        }

        protected override void OnStart()
        {
            Starting = true;
            base.OnStart();
        }

        /// <summary>
        /// Loads back a saved survey session, if there is a valid one, and reopens
        /// the survey so we can pick up from the last known position.
        /// </summary>
        public void RestoreSavedState()
        {
            DrabeTor.Info("Startup: Restoring saved state.");
            try
            {
                // Attempt to restore the app state
                SurveySaveState saveState = Operations.Services.SurveySaveFile.Load();

                // Check to see if we loaded back a valid SurveySaveState with
                // valid data.
                if (saveState != null && saveState.CurrentUser != null &&
                    !string.IsNullOrWhiteSpace(saveState.SurveyName) &&
                    !string.IsNullOrWhiteSpace(saveState.SurveyFolderName) &&
                    !string.IsNullOrWhiteSpace(saveState.SurveyStateData))
                {
                    UsersData.Instance.LoggedInUser = saveState.CurrentUser;

                    // Now load back the survey and jump straight into the Detail page
                    MainPage = NavigationPage;

                    // Assumes the survey list is still the top page of the navigation stack; any
                    // other page here throws and is caught below.
                    SelectSurveyUI ui = (SelectSurveyUI)NavigationPage.CurrentPage;
                    // A non-blank PartialSaveName reopens the survey as a partial save under that
                    // name; otherwise an empty name is passed with the partial flag off.
                    if (!string.IsNullOrWhiteSpace(saveState.PartialSaveName))
                    {
                        ui.OpenSurvey(saveState.SurveyName,
                            saveState.SurveyFolderName,
                            saveState.SurveyStateData, true,
                            saveState.Attachments, true, saveState.PartialSaveName);
                    }
                    else
                    {
                        ui.OpenSurvey(saveState.SurveyName,
                            saveState.SurveyFolderName,
                            saveState.SurveyStateData, true,
                            saveState.Attachments, false,
                            "");
                    }

                    // Delete the file as we have consumed it's contents
                    Operations.Services.SurveySaveFile.Delete();
                }
            }
            catch (System.Exception ex)
            {
                DrabeTor.Error("Exception attempting to load survey state", ex);
            }
        }

        protected override void OnResume()
        {
            DrabeTor.Info("Interviewer Resuming:" + GetType().ToString());

            base.OnResume();

            PowerUp();

        }

        private void PowerUp()
        {
            DrabeTor.Info("****************LOG-IN****************************\n" +
                        "   logged in:" + UsersData.Instance.IsLoggedIn().ToString() + "\n" +
                        "   remember me enabled: " + Settings.Instance.RememberMe.ToString() + "\n" +
                        "   Demo version:" + Settings.Instance.DemoMode.ToString() + "\n" +
                        "   Elapsed:" + (System.Environment.TickCount / 1000 - TickCount) + " of " + SolvaTix.Constants._TIME_LOGIN + "\n" +
                        "   App timeout enabled: " + Settings.Instance.EnableAppTimeout.ToString() + "\n" +
                        "   Showing Login TimeOut page: " + ShowingLoginPage.ToString());

            // Unless a login page is already showing, shows the login overlay when no user is
            // logged in, or when all timeout rules hold: RememberMe and DemoMode are both off, at
            // least 60 seconds passed since OnSleep and app timeout is enabled. Example: slept at
            // 1000 s, resumed at 1075 s, elapsed 75, so the overlay appears.
            if (!ShowingLoginPage && ((!UsersData.Instance.IsLoggedIn()) ||
                (!Settings.Instance.RememberMe && !Settings.Instance.DemoMode &&
                ((System.Environment.TickCount / 1000 - TickCount) >= SolvaTix.Constants._TIME_LOGIN) && Settings.Instance.EnableAppTimeout)))
            {
                DrabeTor.Info("All conditions met. Showing Login Appear page.");
                NavigationPage.Navigation.PushModalAsync(new LoginAppear());
            }
            else
            {
                DrabeTor.Info("Conditions NOT met. continuing.");
                Locator.Survey.TryStartTimer();
            }

            DrabeTor.Info("****************LOG-IN****************************");
        }

        private void RegisterPlatformIoC()
        {
            IServiceCollection services = new ServiceCollection();
            services.AddSingleton<IAppVersion, Version_Android>();
            services.AddSingleton<Branding.IBrand, Branding.Snap>();
            services.AddSingleton<INetwork, Platform.Droid.Network>();
            services.AddSingleton<IDevice, Platform.Droid.Device>();
            services.AddSingleton<IBattery, Platform.Droid.Battery>();
            services.AddSingleton<IOrientationService, Platform.Droid.OrientationAndroid>();
            services.AddSingleton<IAudioService, Platform.Droid.AudioService>();
            services.AddSingleton<IKeyboardHelper, Platform.Droid.KeyboardHelper>();
            AppData.DIContainer = services.BuildServiceProvider();
        }
    }
}
