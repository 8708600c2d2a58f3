/*
 * Base page that screens derive from: it applies iOS page settings, records the size the page is
 * given, computes margins from that size, switches kiosk full screen on and off, and navigates to
 * other screens. OnSizeAllocated stores _width and _height, and UpdateMargins reads them, so
 * margins are only meaningful after layout has run. StartTimer and StopTimer share the timer field
 * and drive a one-second tick that derived pages override. CheckForSavedSurvey uses the app's
 * Starting flag so the saved-survey prompt is offered only during startup.
 */
using SolvaTix;
using SymeMex.Operations.Services;
using SymeMex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;

namespace SymeMex.UI
{
    public class Base : ContentPage, IScreenNavigation
    {
        protected double _width;
        protected double _height;
        protected Thickness _pageMargin;
        public int LayoutWidth { get; set; }
        public int LayoutHeight { get; set; }
        public Thickness PageMargin
        {
            get { return _pageMargin; }
        }
        /// <summary>
        /// These defaults describe the medium layout used before any layout size is known.
        /// </summary>
        protected double _layoutHeight = 350; // initial value. Start with medium layout.
        protected double _layoutWidth = 500;
        /// <summary>
        /// Looks up the "Locator" resource on the running app, which must be an XFormsApp; a
        /// missing key or a different app type throws.
        /// </summary>
        protected ViewModelLocator Locator => (ViewModelLocator)((XFormsApp)Application.Current).Resources["Locator"];
        public DispatchAdapter Dispatcher { get; set; }

        // Base constructor
        public Base()
        {
            // Custom back handling starts off, matching the bindable property's default.
            EnableBackButtonOverride = false;

            Dispatcher = new DispatchAdapter();

            // The iOS settings are stored on this page and have no effect on other platforms.
            On<iOS>().SetUseSafeArea(true);
            On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Always);
        }

        /// <summary>
        /// This initial timer is never started; StartTimer stops it and replaces it with a new one.
        /// </summary>
        protected System.Timers.Timer timer = new System.Timers.Timer();
        const int _timerInterval = 1000;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Records this page as MessageBox.CurrentPage each time it becomes visible, so the
            // most recently shown page replaces the previous one.
            MessageBox.CurrentPage = this;

           
        }

        protected void CheckForSavedSurvey()
        {
            // Runs only while the app reports it is starting, and clears that flag at the end
            // whether or not a state file exists, so later calls do nothing.
            if (((XFormsApp)Application.Current).Starting)
            {
                // Look for local file for surveystate.xml         
                if (System.IO.File.Exists(System.IO.Path.Combine(AppData.DataFolder, "SurveyState.xml")))
                {
                    DrabeTor.Info("Startup: State file detected. Showing User dialog.");

                    // The prompt is shown through the dispatcher, and RestoreSavedState and
                    // SurveySaveFile.Delete are passed as the two responses.
                    DispatchAdapter.Invoke(() =>
                    {
                        MessageBox.ShowMessageWithYesNo($"There is a saved survey. Do you wish to continue?",
                        ((XFormsApp)Application.Current).RestoreSavedState,
                        SurveySaveFile.Delete);
                    });
                }

                ((XFormsApp)Application.Current).Starting = false;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            // Caches the new size only when it differs, for UpdateMargins to use.
            if ((_width != width || height != _height))
            {
                _width = width;
                _height = height;
            }
        }

        protected int GetBatterylevel()
        {
            // A failed read is logged and reported as 100 percent charge.
            int batteryLevel = 100;

            try
            {
                batteryLevel = AppData.Battery.RemainingChargePercent;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception fetching battery level", ex);
            }

            return batteryLevel;
        }

        /// <summary>
        /// Tablets get zero margins. Other devices get a centred box that is 500 wide, starts 50
        /// down and is layoutHeight tall. For example, with width 800, height 700 and layoutHeight
        /// 350, left and right are 150, top is 50 and bottom is 300, or 250 on an Android desktop.
        /// A negative layoutHeight is treated as 300.
        /// </summary>
        protected virtual void UpdateMargins(double layoutHeight)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _pageMargin = new Thickness(0);

                // The extra 15 on top applies only to iOS tablets where this page is on the modal
                // stack.
                if (Device.RuntimePlatform == Device.iOS && this.Navigation.ModalStack.Contains(this))
                {
                    _pageMargin.Top = _pageMargin.Top + 15;

                }
            }
            else 
            {
                _pageMargin = new Thickness();

                // Thickness is a struct held in a field, so its sides are set in place; a screen
                // narrower than 500 gives negative side margins.
                _pageMargin.Left = (_width - 500) / 2;
                _pageMargin.Right = _pageMargin.Left;
                _pageMargin.Top = 50;
                if (layoutHeight < 0) { layoutHeight = 300; }
                _pageMargin.Bottom = _height - _pageMargin.Top - layoutHeight;

                if (Device.Idiom == TargetIdiom.Desktop && Device.RuntimePlatform == Device.Android)
                {
                    _pageMargin.Bottom  =_pageMargin.Bottom - 50;
                }
            }
        }

        protected void SetFullScreen()
        {
            // Only kiosk mode goes full screen. On Android the full-screen flag is set and the
            // flag that forbids full screen is cleared.
            if (Settings.Instance.KioskMode)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    ((Android.App.Activity)Forms.Context).Window.SetFlags(Android.Views.WindowManagerFlags.Fullscreen, Android.Views.WindowManagerFlags.Fullscreen);
                    ((Android.App.Activity)Forms.Context).Window.ClearFlags(Android.Views.WindowManagerFlags.ForceNotFullscreen);
                }

                On<iOS>().SetPrefersStatusBarHidden(StatusBarHiddenMode.True).SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.None);
                // The navigation bar is hidden on every platform, not just Android and iOS.
                NavigationPage.SetHasNavigationBar(this, false);                    
            }
        }

        /// <summary>
        /// Reverses SetFullScreen whether or not kiosk mode is on.
        /// </summary>
        protected void RemoveFullScreen()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                ((Android.App.Activity)Forms.Context).Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);
                ((Android.App.Activity)Forms.Context).Window.SetFlags(Android.Views.WindowManagerFlags.ForceNotFullscreen, Android.Views.WindowManagerFlags.ForceNotFullscreen);
            }

            On<iOS>().SetPrefersStatusBarHidden(StatusBarHiddenMode.False).SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.None);
            NavigationPage.SetHasNavigationBar(this, true);                
        }

        // Edge Swipe to disable tap back button panel or long press back button options
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(propertyName: "EnableBackButtonOverride",
                                    returnType: typeof(bool),
                                    declaringType: typeof(Base),
                                    defaultValue: false,
                                    defaultBindingMode: BindingMode.OneWay);        
        
        public Action CustomBackButtonAction { get; set; }

        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }

        // Interface for going to screens and help screens
        #region --- Screen Navigation ---
        public void GoToScreen(Screen screenToGoTo)
        {
            // Login, About, Help, Settings, Statistics, Survey and ManagePartials are pushed on
            // the app-wide navigation page. SelectSurvey, SetURL, SiteId and SupportUpload use
            // this page's own navigation. LoginAppear and SiteId open modally. None of the pushes
            // are awaited.
            switch (screenToGoTo)
            {
                case Screen.Login:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new Login());
                    break;

                case Screen.LoginAppear:
                    XFormsApp.NavigationPage.Navigation.PushModalAsync(new LoginAppear());
                    break;

                case Screen.About:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new AboutUI());
                    break;

                case Screen.Help:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new HelpUI());
                    break;

                case Screen.Settings:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new SettingsUI());
                    break;

                case Screen.SelectSurvey:
                    Navigation.PushAsync(new SelectSurveyUI());
                    break;

                case Screen.SetURL:
                    Navigation.PushAsync(new SetURLUI());
                    break;

                case Screen.Statistics:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new StatsUI());
                    break;

                case Screen.Survey:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new SurveyUI());
                    break;

                case Screen.ManagePartials:
                    XFormsApp.NavigationPage.Navigation.PushAsync(new ManagePartials());
                    break;

                case Screen.SiteId:
                    Navigation.PushModalAsync(new SiteID());
                    break;

                case Screen.SupportUpload:
                    Navigation.PushAsync(new ShowUploadStatus(), true);
                    break;

                // These screens, and any unlisted value, do nothing.
                case Screen.Signature:
                case Screen.Microphone:
                case Screen.Support:
                default:
                    break;
            }

        }

        public void GoToHelp(HelpPage pageToGoTo)
        {
            // Every help request opens the same HelpUI page.
            XFormsApp.NavigationPage.Navigation.PushAsync(new HelpUI());
        }
        #endregion

        // Remove screen only for Help
        protected void PopScreen()
        {
            // Pops with animation through the dispatcher, so it can be called from background work
            // such as timer ticks.
            DispatchAdapter.Invoke(async () =>
            {
                await Navigation.PopAsync(true);               
            });
        }

        #region --- Misc. Managing Functions ---
        protected void RemoveManagePartialsScreen()
        {            
            // Needs at least two pages on the stack, since the page below the top is read. With
            // only one page, stack[stack.Count - 2] throws.
            IReadOnlyList<Page> stack = Navigation.NavigationStack;

            if (stack[stack.Count - 2].GetType() == typeof(ManagePartials))
            {
                Navigation.RemovePage(stack[stack.Count - 2]);
            }            
        }

        protected void AddManagePartialsScreen()
        {
            IReadOnlyList<Page> stack = Navigation.NavigationStack;

            // Skipping the insert when a ManagePartials page is already below the top keeps back
            // navigation from showing it twice.
            if (stack[stack.Count - 2].GetType() != typeof(ManagePartials))
            {
                Navigation.InsertPageBefore(new ManagePartials(), this);
            }
        }
        #endregion
        #region ***** Timer *****

        public virtual void StartTimer()
        {
            DrabeTor.Info("Entering Base StartTimer");
            // Stopping first detaches the old handler, so a restart never leaves two timers firing
            // tick.
            if (timer != null)
                StopTimer();

            // create a new timer
            timer = new System.Timers.Timer();

            // Hook up the Elapsed event for the timer. 
            timer.Elapsed -= tick;
            timer.Elapsed += tick;

            // Elapsed fires every _timerInterval milliseconds, which is one second.
            timer.Interval = _timerInterval;

            timer.Enabled = true;
            timer.Start();
        }

        public virtual void StopTimer()
        {
            DrabeTor.Info("Entering StopTimer");
            if (timer != null)
            {
                timer.Stop();
                timer.Enabled = false;
                timer.Elapsed -= tick;
                // A null timer makes later StopTimer calls do nothing until StartTimer runs again.
                timer = null; // dump it
            }
        }

        // Child classes override this function
        protected virtual void tick(Object source, System.Timers.ElapsedEventArgs e)
        { }

        #endregion
    }
}
