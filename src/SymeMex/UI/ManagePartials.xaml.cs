/*
 * Shows the saved partial survey responses and lets the user resume one, start a new response, or
 * close-and-submit or delete one or all of them. While the page is visible it subscribes to the
 * Partials view model's start, close and delete events and routes each to the matching action on
 * `Locator.Partials.CurrentItem`. It unsubscribes when the page disappears. Each close or delete
 * goes through a yes/no prompt whose callback does the work and then reloads the list.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using SymeMex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolvaTix;
using UsingResxLocalization;

namespace SymeMex.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePartials : Base
    {
        public ManagePartials()
        {
            InitializeComponent();
            // Back navigation is replaced by `HandleBackNav`, so back leaves this page for the
            // root of the stack.
            EnableBackButtonOverride = true;
            CustomBackButtonAction = HandleBackNav;
        }

        private void StartPartialEvent(object sender, EventArgs e)
        {
            StartPartial();   
        }

        private void ClosePartialEvent(object sender, EventArgs e)
        {
            ClosePartial();
        }
        private void DeletePartialEvent(object sender, EventArgs e)
        {
            DeletePartial();
        }

        protected override void OnAppearing()
        {
            // The list is reloaded on every appearance, so partials changed elsewhere show up on
            // return.
            UpdatePartialsList();

            // Subscriptions are added on each appearance and removed in `OnDisappearing`. Without
            // that pairing, every revisit would add another handler and one event would run its
            // action several times.
            Locator.Partials.PartialStart += StartPartialEvent;
            Locator.Partials.PartialClose += ClosePartialEvent;
            Locator.Partials.PartialDelete += DeletePartialEvent;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Locator.Partials.PartialStart -= StartPartialEvent;
            Locator.Partials.PartialClose -= ClosePartialEvent;
            Locator.Partials.PartialDelete -= DeletePartialEvent;
        }

        public void HandleBackNav()
        {
            Navigation.PopToRootAsync(true);
        }

        protected void UpdatePartialsList()
        {
            // Loading the partials is wrapped in the list view's refresh indicator.
            PartialsListView.BeginRefresh();
            Locator.Partials.GetPartials();
            PartialsListView.EndRefresh();
        
        }

        public void StartPartial()
        {
            SurveyViewModel surveyModel = Locator.Survey;
            // The partial's name, folder, saved state and attachments come from the current item's
            // value. Its key is passed last so the survey is tied to this partial.
            var name = Locator.Partials.CurrentItem.Value.SurveyName;
            var folderName = Locator.Partials.CurrentItem.Value.SurveyFolderName;
            var surveyStateData = Locator.Partials.CurrentItem.Value.SurveyStateData;
            var attachments = Locator.Partials.CurrentItem.Value.Attachments;

            var opened = surveyModel.OpenSurvey(
                name, 
                folderName, 
                surveyStateData, 
                false, 
                attachments, 
                true,
                Locator.Partials.CurrentItem.Key
            );
            
            // Navigation happens only when `OpenSurvey` reports success.
            if (opened)
            {
                GoToScreen(Screen.Survey);
            }
        }

        public void NewResponse(object sender, EventArgs e)
        {
            // A fresh response passes empty state, no attachments and an empty key, with the
            // survey name and folder taken from the Partials view model.
            var opened = Locator.Survey.OpenSurvey(Locator.Partials.SurveyName, Locator.Partials.SurveyFolder, string.Empty, false, null, false, "");
            if (opened)
            {
                GoToScreen(Screen.Survey);
            }
        }

        public void CloseAllPartials(object sender, EventArgs e)
        {
            MessageBox.ShowMessageWithYesNo("Are you sure you wish to close and submit all the responses?", ()=>
            {
                Locator.Partials.CloseAllPartials();
                UpdatePartialsList();
            });
        }

        public void DeleteAllPartials(object sender, EventArgs e)
        {
            MessageBox.ShowMessageWithYesNo("Are you sure you wish to delete all the responses?", () =>
            {
                Locator.Partials.DeleteAllPartials();
                UpdatePartialsList();
            });
        }

        public void ClosePartial()
        {
            MessageBox.ShowMessageWithYesNo("Are you sure you wish to close and submit this partial response?", () =>
            {
                // The current item's key is read inside the callback, so it is the item selected
                // when the prompt is answered.
                Locator.Partials.ClosePartial(Locator.Partials.CurrentItem.Key);
                UpdatePartialsList();
            });
        }

        public void DeletePartial()
        {
            MessageBox.ShowMessageWithYesNo("Are you sure you wish to delete this partial response?", () =>
            {
                // The delete and the list reload run through `DispatchAdapter.Invoke` rather than
                // directly in the prompt callback.
                SolvaTix.DispatchAdapter.Invoke(() => 
                {
                    Locator.Partials.DeletePartial(SolvaTix.Utils.Locator.Partials.CurrentItem.Key);
                    UpdatePartialsList();
                });
             });
        }
    }
}
