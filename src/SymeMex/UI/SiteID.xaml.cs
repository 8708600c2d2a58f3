/*
 * Collects a site ID in a modal page. Blank input shows an error and stops. Otherwise it records
 * the site ID screen as where the survey was entered from, opens the survey screen unless that is
 * already the current page, and closes the modal. Cancel only closes it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteID : Base
    {
        public SiteID()
        {
            InitializeComponent();

            // Pressing return in the text box runs the same check and navigation as the handler
            // below.
            txtSiteId.Completed += Handle_Clicked;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Margins are recomputed on every size change, from the layout's requested height.
            UpdateMargins(layout.HeightRequest);
            layout.Margin = PageMargin;
        }

        async void Cancel_Clicked (object sender, EventArgs e)
        {
            await Navigation.PopModalAsync ();
        }

        async void Handle_Clicked (object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSiteId.Text)) {
                MessageBox.ShowErrorMessage(Localisation.Resources.SiteIdMessage);
                return;
            }
            Locator.Survey.EnteringFrom = Models.Screen.SiteId;
            // Asked by a survey already open (a new response), the survey screen under this one goes on.
            if (!(XFormsApp.NavigationPage.CurrentPage is SurveyUI))
                GoToScreen(Models.Screen.Survey);
            await Navigation.PopModalAsync ();
        }
    }
}
