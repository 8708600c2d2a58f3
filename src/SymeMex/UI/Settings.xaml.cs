/*
 * Code behind the settings page: it loads the view model's details when created, closes only after
 * a successful save, and restores defaults on request, with IsExitingScreen telling the view model
 * whether the page is going away.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsUI : Base
    {
        public SettingsUI()
        {
            InitializeComponent();
            // Reset before LoadDetails, since OnDisappearing sets it to true.
            Locator.Settings.IsExitingScreen = false;
            Locator.Settings.LoadDetails();
        }

        protected override void OnDisappearing()
        {
            // Leaving the page must not be held up by the number checks on lost focus.
            Locator.Settings.IsExitingScreen = true;
            base.OnDisappearing();
        }

        private void OnSaveButtonClicked(object sender, EventArgs e)
        {
            // A false result from SaveAllSettings keeps the page open so the values can be
            // corrected.
            if (Locator.Settings.SaveAllSettings())
            {
                PopScreen();
            }
        }

        private void OnDefaultsButtonClicked(object sender, EventArgs e)
        {
            Locator.Settings.SetDefaults();
        }
    }
}
