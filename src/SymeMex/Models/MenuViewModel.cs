/*
 * Drives the side menu. Each screen command pushes a new page onto the app's navigation page and
 * then hides the menu. Logout makes the login page the main page. In demo mode it first clears the
 * demo settings, and otherwise it first asks for yes/no confirmation.
 */
using SymeMex.UI;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SymeMex.Models
{
    public class MenuViewModel : BaseViewModel
    {
        #region Constructor

        public MenuViewModel()
        {
            // The commands are built once here, and their handlers ignore the command parameter.
            LogoutCommand = new Command(Logout);
            HelpCommand = new Command(Help);
            AboutCommand = new Command(About);
            StatsCommand = new Command(Stats);
            SettingsCommand = new Command(Settings);
        }
        #endregion Constructor
        public EventHandler UpdateMenu { get; set; }

        public ICommand HelpCommand { get; set; }

        internal void Help(object obj)
        {
            // PushAsync is not awaited, so the menu is hidden without waiting for the navigation
            // to finish.
            XFormsApp.NavigationPage.Navigation.PushAsync(new HelpUI());
            XFormsApp.MenuIsPresented = false;
        }

        public ICommand AboutCommand { get; set; }

        // Present About screen
        internal void About(object obj)
        {
            XFormsApp.NavigationPage.Navigation.PushAsync(new AboutUI());
            XFormsApp.MenuIsPresented = false;
        }

        public ICommand StatsCommand { get; set; }

        // Present Stats screen
        internal void Stats(object obj)
        {
            XFormsApp.NavigationPage.Navigation.PushAsync(new StatsUI());
            XFormsApp.MenuIsPresented = false;
        }

        public ICommand SettingsCommand { get; set; }

        // Present Settings screen
        internal void Settings(object obj)
        {
            XFormsApp.NavigationPage.Navigation.PushAsync(new SettingsUI());
            XFormsApp.MenuIsPresented = false;
        }

        public ICommand LogoutCommand { get; set; }

        internal void Logout(object obj)
        {
            // The settings class is fully qualified because this class's Settings method hides
            // that name.
            if (SymeMex.Settings.Instance.DemoMode)
            {
                SolvaTix.Utils.Locator.Login.ClearDemoMode();
                Xamarin.Forms.Application.Current.MainPage = XFormsApp.GetLoginPage();
                XFormsApp.MenuIsPresented = false;
            }
            else
            {
                // The lambda holds the full logout sequence and is handed to the confirmation box,
                // so none of these steps run before the user answers.
                MessageBox.ShowMessageWithYesNo(Localisation.Resources.LogOutConfirmMessage,
                () =>
                {
                    // Any running sync is cancelled before the session is left.
                    SolvaTix.Utils.Locator.Sync.CancelCommand.Execute(null);
                    SymeMex.Settings.Instance.RememberMe = false;
                    Xamarin.Forms.Application.Current.MainPage = XFormsApp.GetLoginPage();
                    // RememberMe is already false at this point, so RetrieveLogin will not try to
                    // restore this new random id.
                    SymeMex.Settings.Instance.RememberMeUser = Guid.NewGuid();
                    SymeMex.Settings.Instance.Save();
                    XFormsApp.MenuIsPresented = false;
                });
            }
        }
    }
}
