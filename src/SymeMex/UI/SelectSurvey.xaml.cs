/*
 * Code-behind for the survey selection page, which lists surveys and drives sync status from
 * events. The constructor subscribes once to the sync service's work, completion and error events
 * and to the survey-start event. Sync start spins the icon and disables the button; an error or
 * the end of work resets it. When work ends, the list is repopulated. Choosing a survey stops the
 * timer and either opens its partials screen or loads the survey, then navigates to the site-id or
 * survey screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SymeMex.Models;
using CyveNex;

namespace SymeMex.UI
{
	public partial class SelectSurveyUI : Base
	{
        
        public SelectSurveyUI()
        {
            InitializeComponent();
            Locator.Sync.WorkStarted += OnWorkStarted;
            Locator.Sync.SyncCompleted += OnSyncCompleted;
            Locator.Sync.SyncError += OnSyncError;
            Locator.Sync.WorkEnded += OnWorkEnding;
            // The event arguments are discarded; ItemSelected reads the current selection from
            // Locator.SelectSurveys instead.
            Locator.SelectSurveys.SurveyStart += (sender, e) => ItemSelected();
            
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
            // Margins are recomputed on every size change because they depend on the new page
            // width and height.
            UpdateMargins(SurveyListView.HeightRequest);
			SurveyListView.Margin = PageMargin;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

            // When EnteringFrom is any of these three screens, all setup is skipped, including the
            // saved-survey check and repopulating the list.
            if (Locator.Survey.EnteringFrom != Screen.Survey && Locator.Survey.EnteringFrom != Screen.OpenSurveysAfterSync && Locator.Survey.EnteringFrom != Screen.DemoMode) {
                CheckForSavedSurvey();

                if (Settings.Instance.DemoMode == true)
                {
                    buttonLoginText.Text = Localisation.Resources.LoginButtonText;
                    SyncButton.IsVisible = false;
                    SyncIcon.SetBlank();
                    buttonSettings.IsVisible = false;
                    buttonStats.IsVisible = false;
                }
                else
                {
                    buttonLoginText.Text = Locator.SelectSurveys.Username;
                    buttonSettings.IsVisible = true;
                    buttonStats.IsVisible = true;
                    SyncButton.IsVisible = true;
                    ResetSyncButton();
                    // Makes SyncCommand re-evaluate whether it can run now that the sync button is
                    // visible again.
                    Locator.Sync.SyncCommand.ChangeCanExecute();
                    Locator.Sync.RaiseStartAutoSyncEvent();
                }
                Locator.SelectSurveys.PopulateSurveyList();
            }
		}

        protected void DoRefreshList(object sender, EventArgs e)
        {
            // The pull-to-refresh indicator is ended at once. A sync starts only when none is
            // running, so repeated pulls cannot start overlapping syncs.
            SurveyListView.EndRefresh();
            if (!Locator.Sync.IsSyncRunning)
            {
                Locator.Sync.SyncCommand.Execute(true);
            }
        }

        private void OnWorkStarted (object sender, EventArgs e)
        {
            SpinSyncButton();
        }

        private void OnSyncCompleted (object sender, EventArgs e)
        {
            SyncIcon.SetTick();
            Locator.Sync.SyncLabelText = Localisation.Resources.SyncLabelComplete;
        }

        private void OnSyncError (object sender, EventArgs e)
        {
            ResetSyncButton();
        }

        private void OnWorkEnding (object sender, EventArgs e)
        {
            ResetSyncButton();
            // Clearing IsSyncRunning here lets the next pull-to-refresh start a new sync.
            Locator.Sync.IsSyncRunning = false;
            Locator.Sync.SyncLabelText = string.Empty;
            DrabeTor.Info("About to Populate Survey List");
            SurveyListView.BeginRefresh();
            // The repopulation goes through SolvaTix.DispatchAdapter instead of being called
            // directly, bracketed by the list's refresh indicator.
            SolvaTix.DispatchAdapter.Invoke(Locator.SelectSurveys.PopulateSurveyList);
            SurveyListView.EndRefresh();
            DrabeTor.Info("Populated Survey List");
        }

		public async void SpinSyncButton()
		{
            // The button stays disabled while the icon spins; only ResetSyncButton, called on
            // error or work end, re-enables it.
            SyncButton.IsEnabled = false;
			await SyncIcon.Spin();
		}

        public void ResetSyncButton()
		{
			SyncIcon.SetStatic();
            SyncButton.IsEnabled = true;
		}

		protected override void UpdateMargins(double layoutHeight)
		{
			int maxWidth = 1000;

			// Phones get no margin. On larger devices, a width of 1400 gives side margins of (1400
			// - 1000) / 2 = 200, and any width of 1040 or less gives the minimum of 20.
			if (Device.Idiom == TargetIdiom.Phone)
			{
				_pageMargin = new Thickness(0);
				return;
			}

			// A negative height falls back to _height - 40. With _height 800, layoutHeight becomes
			// 760, so Bottom = 800 - 760 - 20 = 20.
			if (layoutHeight < 0)
			{
				layoutHeight = _height - 40;
			}

			_pageMargin = new Thickness()
			{
				Top = 20,
				Bottom = _height - layoutHeight - 20,
				Left = Math.Max(20, (_width - maxWidth) / 2),
				Right = Math.Max(20, (_width - maxWidth) / 2)
			};
		}

        private void ItemSelected()
        {
            StopTimer();

            OpenSurveyOrPartial(Locator.SelectSurveys.SelectedItem);
        }
           
        public void OpenSurveyOrPartial (SurveyData survey)
        {
            // A survey with partials opens the partials screen instead of a new survey.
            if(survey.HasPartials)
            {
                OpenPartials(survey.name, survey.folder);
                return;
            }
            OpenSurvey(survey.name, survey.folder);
        }

        public void OpenPartials (string surveyname, string foldername)
        {
            Locator.Partials.SurveyName = surveyname;
            Locator.Partials.SurveyFolder = foldername;
            Locator.Partials.GetPartials();
            GoToScreen(Screen.ManagePartials);
        }

        public void OpenSurvey (string surveyname, string foldername, string surveyData = "", bool bLoadingAutoSave = false, SolvaTix.AttachmentsDict<string, string> Attachments = null, bool bLoadingSavedPartial = false, string partialFileName = "")
        {
            Locator.Survey.OpenSurvey(surveyname, foldername, surveyData, bLoadingAutoSave, Attachments, bLoadingSavedPartial, partialFileName);

            // The site-id screen is only ever shown off WPF. On WPF, a survey needing a site id
            // goes straight to the survey screen.
            if (Locator.Survey.RequiresSiteId && AppData.Platform != SymeMex.Platform.DeviceType.WPF)
            {
                GoToScreen(Screen.SiteId);
            }
            else
            {
                GoToScreen(Screen.Survey);
            } 
        }
	}
}
