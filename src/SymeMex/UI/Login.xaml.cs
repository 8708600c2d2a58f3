/*
 * Runs the login screen: Enter in the username field moves focus to the password field, and Enter
 * there or the login button starts a login on the shared Locator.Login object. While the page is
 * visible it listens for WorkEnded. When that event fires with LoginOK set, it records the user,
 * clears the fields and makes the navigation page the app's main page.
 */
using SymeMex.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : Base {

        public Login() {
            InitializeComponent ();

			txtUsername.Completed += (s, e) => {
				txtPassword.Focus ();
			};

			txtPassword.Completed += (s, e) => {
				if ( Locator.Login.CanLogin )
					Locator.Login.Login ();
			};

		}

		protected void DoLoginClick( object sender, EventArgs e ) {
			Locator.Login.Login ();
		}

		protected void OnLoginOK( object sender, EventArgs e ) {
			if ( Locator.Login.LoginOK ) {
				Locator.Login.SetLoggedInUser ();			
				Locator.Login.ClearFields ();

				XFormsApp.ShowingLoginPage = false;
				Application.Current.MainPage = XFormsApp.NavigationPage;			
			}
		}

		protected override void OnAppearing() {
			// Subscribing here and unsubscribing on disappearing keeps the handler attached only
			// while the page is shown, and only once.
			Locator.Login.WorkEnded += OnLoginOK;

			Locator.Login.LocalLoginOnly = false;
			XFormsApp.ShowingLoginPage = true;
			txtUsername.Focus ();

			base.OnAppearing ();
			CheckForSavedSurvey ();
		}

		protected override void OnDisappearing() {
			Locator.Login.WorkEnded -= OnLoginOK;
			base.OnDisappearing ();
		}

		protected override void OnSizeAllocated( double width, double height ) {
			base.OnSizeAllocated ( width, height );

			// The margin is set only when it differs.
			UpdateMargins ( layout.HeightRequest );

			if ( layout.Margin != PageMargin )
				layout.Margin = PageMargin;
		}

		protected void OnSettingsButtonClicked( object sender, EventArgs e ) {
			GoToScreen ( Models.Screen.SetURL );
		}

		protected void OnPolicyButtonClicked( object sender, EventArgs e ) {
			Device.OpenUri ( new Uri ( AppData.Branding.PrivacyURL ) );
		}

		protected void OnLicenseButtonClicked( object sender, EventArgs e ) {
			Device.OpenUri ( new Uri ( AppData.Branding.LicenseURL ) );
		}

		protected void OnShowPasswordClick( object sender, EventArgs e ) {
			// Showing the password also turns off text prediction, and hiding it leaves prediction
			// unchanged.
			if ( txtPassword.IsPassword ) {
				imgShowHide.Source = "HideIconLarge.png";
				txtPassword.IsPassword = false;
				txtPassword.IsTextPredictionEnabled = false;
			}else {
				imgShowHide.Source = "ShowIconLarge.png";
                txtPassword.IsPassword = true;
			}
		}
	}
}
