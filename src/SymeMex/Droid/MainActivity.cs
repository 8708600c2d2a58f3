using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using SymeMex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SymeMex.Droid
{
    /// <summary>
    /// The app's start on Android: initialises Xamarin.Forms and the plug-ins, then loads the app.
    /// </summary>
    [Activity(Label = "SymeMex", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);

            LoadApplication(new XFormsApp());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The location settings dialog (started by the survey's web view with SolvaTix.Constants.LocationIntent)
        /// returns here: the survey page appears again, which reloads the page and continues its timer.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == SolvaTix.Constants.LocationIntent && XFormsApp.NavigationPage?.CurrentPage is SurveyUI survey)
            {
                survey.SendDisappearing();
                survey.SendAppearing();
            }
        }

        /// <summary>
        /// Popups close first; a page that overrides its back action (Base.EnableBackButtonOverride) runs it.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Rg.Plugins.Popup.Popup.SendBackPressed())
                return;

            var navigation = Xamarin.Forms.Application.Current.MainPage.Navigation;
            var page = navigation.ModalStack.Count == 0 ? navigation.NavigationStack.LastOrDefault() as Base : null;

            if (page != null && page.EnableBackButtonOverride && page.CustomBackButtonAction != null)
                page.CustomBackButtonAction();
            else
                base.OnBackPressed();
        }
    }
}
