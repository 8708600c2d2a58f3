/*
 * Login page shown as a modal: it locks the username to any logged-in user and delegates login to
 * the shared Locator.Login object. While visible it sets login-only flags and listens to
 * WorkEnded; a successful login clears fields, tries to start the survey timer and pops the page.
 * OnAppearing and OnDisappearing must pair up to remove the handler and reset flags.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LoginAppear : Base
    {
        public LoginAppear ()
        {
            InitializeComponent ();
            if (CyveNex.UsersData.Instance.LoggedInUser != null)
            {
                txtUsername.Text = CyveNex.UsersData.Instance.LoggedInUser.Username;
                txtUsername.IsEnabled = false;
            }

            lblAppTitle.Text = AppData.Branding.ApplicationTitle;
        }

        protected void DoLoginClick(object sender, EventArgs e)
        {
            Locator.Login.Login();
            // Runs right after Login() is called, without waiting for WorkEnded or checking
            // whether login succeeded.
            SymeMex.Operations.Services.SurveySaveFile.Delete();
        }

        protected void OnLoginOK(object sender, EventArgs e)
        {
            // Only a successful result closes the page; otherwise it stays open for another
            // attempt.
            if(Locator.Login.LoginOK)
            {
                Locator.Login.ClearFields();
                XFormsApp.ShowingLoginPage = false;
                SolvaTix.Utils.Locator.Survey.TryStartTimer();
                XFormsApp.NavigationPage.Navigation.PopModalAsync();
            }
        }

        protected override void OnAppearing()
        {
            Locator.Login.LocalLoginOnly = true;
            XFormsApp.ShowingLoginPage = true;

            // Removed in OnDisappearing; otherwise each appearance would add another handler and
            // run the pop again.
            Locator.Login.WorkEnded += OnLoginOK;

            Settings.Instance.Load();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Locator.Login.WorkEnded -= OnLoginOK;
            Locator.Login.LocalLoginOnly = false;
            XFormsApp.ShowingLoginPage = false;
            base.OnDisappearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.UpdateMargins(layout.HeightRequest);
            layout.Margin = this.PageMargin;
        }

        protected void OnShowPasswordClick(object sender, EventArgs e)
        {
            if (txtPassword.IsPassword)
            {
                imgShowHide.Source = "HideIconLarge.png";
                txtPassword.IsPassword = false;
                // Prediction stays off after the password is hidden again.
                txtPassword.IsTextPredictionEnabled = false;
            }
            else
            {
                imgShowHide.Source = "ShowIconLarge.png";
                txtPassword.IsPassword = true;
            }
        }
    }
}
