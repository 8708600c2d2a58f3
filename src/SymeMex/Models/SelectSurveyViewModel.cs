using SymeMex.Localisation;
using SymeMex.Operations.Commands;
using CyveNex;
using SolvaTix;
using System;
using System.Collections.Generic;
using static SymeMex.Localisation.Resources;

namespace SymeMex.Models
{
    /// <summary>
    /// View model for the <see cref="UI.SelectSurveyUI" />.
    /// </summary>
    public class SelectSurveyViewModel : BaseViewModel
    {
        #region Declarations

        #region Lists

        /// <summary>
        /// Holds the <see cref="CyveNex.SurveyData" />.
        /// </summary>
        private List<SurveyData> _surveys;

        #endregion Lists

        #region Variables

        /// <summary>
        /// <see cref="CyveNex.SurveyData" /> selected by user.
        /// </summary>
        private SurveyData _selectedItem;

        #endregion Variables

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectSurveyViewModel"/> class.
        /// </summary>
        public SelectSurveyViewModel()
            : base()
        {
            ClearViewModel();
        }

        #endregion Constructors

        #region Properties

        #region String Properties

        /// <summary>
        /// Gets the username of the logged in user.
        /// </summary>
        /// <value>The logged in username or a blank string if the user is not logged in</value>
        public string Username
        {
            get
            {
                string username = UsersData.Instance.LoggedInUserName();

                // Long names are cut to 50 characters plus "...", so the result is at most 53
                // characters. This assumes LoggedInUserName never returns null.
                if (username.Length > 50)
                    username = username.Substring(0, 50) + "...";

                return username;
            }
        }

        #endregion String Properties

        #region List Properties

        /// <summary>
        /// Gets or sets the list of all <see cref="CyveNex.SurveyData" />.
        /// </summary>
        /// <value>The list of surveys.</value>
        public List<SurveyData> Surveys
        {
            get { return _surveys; }
            set
            {
                _surveys = value;
                RaisePropertyChanged("Surveys");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="CyveNex.SurveyData" /> selected by user.
        /// </summary>
        /// <value>The <see cref="CyveNex.SurveyData" /> selected by user.</value>
        public SurveyData SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Re-selecting the same item raises nothing. Selecting a different survey both
                // notifies bindings and starts that survey.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    RaisePropertyChanged("SelectedItem");

                    RaiseSurveyStartEvent();
                }
            }
        }

        #endregion List Properties

        #endregion Properties

        #region Events and Handlers

        /// <summary>
        /// Occurs when SurveyStart event is raised by the view model. Typically hooked up
        /// by the page to update the UI.
        /// </summary>
        public event EventHandler SurveyStart;

        #endregion Events and Handlers

        #region Methods

        /// <summary>
        /// Clears the view model.
        /// </summary>
        internal void ClearViewModel()
        {
            _surveys = new List<SurveyData>();
        }

        /// <summary>
        /// Gets the <see cref="CyveNex.SurveyData" /> and
        /// populates <see cref="Surveys" />.
        /// </summary>
        public void PopulateSurveyList()
        {
            // Demo mode shows two fixed demo surveys from the demo folder instead of the surveys
            // managed on the device.
            if (Settings.Instance.DemoMode)
            {
                var demoSurveys = new List<SurveyData>();
                demoSurveys.Add(new SurveyData()
                {
                    folder = FolderHelper.GetDemoSurveyFolder(),
                    displayname = DemoSurveyOneName,
                    name = DemoSurveyOneFile,
                    msf = DemoSurveyOneFile + ".msf"
                });
                demoSurveys.Add(new SurveyData()
                {
                    folder = FolderHelper.GetDemoSurveyFolder(),
                    displayname = DemoSurveyTwoName,
                    name = DemoSurveyTwoFile,
                    msf = DemoSurveyTwoFile + ".msf"
                });

                Surveys = demoSurveys;
            }
            else
            {
                Surveys = SurveyManager.Instance.GetListSurveys();
            }
        }

        /// <summary>
        /// Raises the SurveyStart event.
        /// </summary>
        internal void RaiseSurveyStartEvent()
        {
            DispatchAdapter.Invoke(() =>
            {
                if (SurveyStart == null)
                    return;

                SurveyStart(this, new EventArgs());
            });
        }

        /// <summary>
        /// Pull-to-refresh reuses the sync command, so it follows the same CanSync rules and shares
        /// the running state with the sync page.
        /// </summary>
        public RelayCommand RefreshCommand => Utils.Locator.Sync.SyncCommand;

        public bool IsRefreshing => Utils.Locator.Sync.IsSyncRunning;

        #endregion Methods
    }
}
