/*
 * Backs the login screen by holding the username, password and notification text. Each property
 * change re-checks whether the login and cancel commands can run. Login runs the login service in
 * a background task between the WorkStarted and WorkEnded events, and it shares IsLoginRunning and
 * a fresh cancellation token source with Cancel. RememberMe is read and written straight on the
 * shared settings, where RetrieveLogin and SetLoggedInUser also keep the remembered user id.
 * Branding settings decide whether a server must be known before login is allowed.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SymeMex.Localisation;
using SymeMex.Operations.Commands;
using SymeMex.Operations.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SymeMex.Models
{
    public class LoginViewModel : BaseViewModel
    {
        #region Properties

        string _username;
        string _password;

        string _notifyText;
        bool   _isWarning;
        bool   _localLoginOnly;

        /// <summary>
        /// WorkStarted is raised synchronously inside Login, while WorkEnded is raised later from
        /// the continuation on the captured synchronization context.
        /// </summary>
        public event EventHandler WorkStarted;
        public event EventHandler WorkEnded;

        #endregion Properties

        #region Constructor

        public LoginViewModel()
        {
            // Initialize hooks PropertyChanged before it clears the fields, so the resets made by
            // ClearFields already refresh both commands.
            Initialize();
        }

        RelayCommand _loginCommand;
        public RelayCommand LoginCommand
        {
            get
            {
                if (_loginCommand == null)
                {
                    // The command is created on first access, and its can-execute check reads
                    // CanLogin each time ChangeCanExecute asks.
                    _loginCommand = new RelayCommand(param => this.Login(),
                        param => CanLogin);
                }
                return _loginCommand;
            }
        }

        public string IdentityFieldHint
        {
            get
            {
                return Resources.UsernameHint;
            }
        }

        public bool CanLogin
        {
            get
            {
                // Both credentials must contain something other than whitespace, so a username of
                // "   " keeps login disabled.
                bool canLogin = !string.IsNullOrWhiteSpace(Username) &&
                                !string.IsNullOrWhiteSpace(Password);

                // When branding shows the URL setting, login also needs a saved URL, the
                // subscription server flag or at least one known user. For example, with a blank
                // URL, UseSubsServer false and zero users, the result is false even when both
                // credentials are filled in.
                if (AppData.Branding.ShowSetURL)
                {
                    canLogin &= !string.IsNullOrWhiteSpace(Settings.Instance.Url) ||
                                   Settings.Instance.UseSubsServer ||
                                   CyveNex.UsersData.Instance.Count > 0;
                }
                return canLogin;
            }
        }
        #endregion Constructor

        public bool BiometricsEnabled
        {
            get
            {
                return BiometricsViewModel.BiometricsEnabled;
            }
        }

        public bool BiometricsCanLogIn
        {
            get
            {
                return BiometricsViewModel.CanLogIn;
            }
        }

        public bool IsFaceID
        {
            get
            {
                return BiometricsViewModel.IsFaceID;
            }
        }

        public bool IsFingerprintID
        {
            get
            {
                return BiometricsViewModel.IsFingerprintID;
            }
        }

        public bool RetrieveLogin()
        {
            bool canLogin = false;

            // A restore is tried only when RememberMe is on and a non-empty user id is stored. In
            // every other case the method returns false without touching the user data.
            if (Settings.Instance.RememberMe && Settings.Instance.RememberMeUser != Guid.Empty)
            {
                canLogin = CyveNex.UsersData.Instance.SetLoggedInUser(Settings.Instance.RememberMeUser);
            }

            return canLogin;
        }

        public void Login()
        {
            // The flag is set before the task starts so that CanCancel and Cancel treat the login
            // as running straight away.
            IsLoginRunning = true;
            // Each login gets a new token source, and that is the source Cancel signals.
            TokenSource = new CancellationTokenSource();

            RaiseWorkStartedEvent();
            // The login service runs in a task so that Login returns at once. The continuation is
            // scheduled on the synchronization context that was current when Login was called.
            Task.Factory.StartNew(() =>
            {
                LoginService.Login();
            }).ContinueWith(t =>
            {
                // Runs whether the login task completes or faults, so WorkEnded always pairs with
                // WorkStarted. Until then the login counts as running and can be cancelled.
                IsLoginRunning = false;
                RaiseWorkEndedEvent();
            },TaskScheduler.FromCurrentSynchronizationContext());
        }

        
        RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => this.Cancel(), param => this.CanCancel());
                }

                return _cancelCommand;
            }
        }

        internal void SetLoggedInUser()
        {
            if (Settings.Instance.RememberMe)
            {
                // This reads LoggedInUser.Id, so a logged-in user must already be set whenever
                // RememberMe is on.
                Settings.Instance.RememberMeUser = CyveNex.UsersData.Instance.LoggedInUser.Id;
            }
            else
            {
                // Storing Guid.Empty makes RetrieveLogin skip the restore on the next start.
                Settings.Instance.RememberMeUser = Guid.Empty;
            }

            // The choice is saved immediately, and this save also stores any RememberMe value set
            // earlier through the property.
            Settings.Instance.Save();
        }

        internal bool CanCancel()
        {
            return IsLoginRunning;
        }

        internal void Cancel()
        {
            // Cancel does nothing when no login is running. It clears the flag only when a token
            // source exists, and the continuation later sets the flag to false again.
            if (!IsLoginRunning)
                return;

            if (TokenSource != null)
            {
                TokenSource.Cancel();
                IsLoginRunning = false;
            }
        }

        private void Initialize()
        {
            // These handlers fire for a change to any property, whatever its name, and re-query
            // both commands.
            PropertyChanged += (sender, e) => LoginCommand.ChangeCanExecute();
            PropertyChanged += (sender, e) => CancelCommand.ChangeCanExecute();
            ClearFields();
        }

        /// <summary>
        /// The values are reset through their setters so that each one raises PropertyChanged.
        /// LoginOK is a plain auto-property and raises nothing.
        /// </summary>
        public void ClearFields()
        {
            Username = string.Empty;
            Password = string.Empty;
            NotifyText = string.Empty;
            IsWarning = false;
            LoginOK = false;
        }

        /// <summary>
        /// Leaves demo mode by clearing the URL and switching to the subscription server, then
        /// persists the change.
        /// </summary>
        public void ClearDemoMode()
        {
            Settings.Instance.Url = string.Empty;
            Settings.Instance.DemoMode = false;
            Settings.Instance.UseSubsServer = true;
            Settings.Instance.Save();
        }

        #region Public Props

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                RaisePropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        public string NotifyText
        {
            get => _notifyText;
            set
            {
                _notifyText = value;

                RaisePropertyChanged(nameof(NotifyText));
            }
        }

        public bool IsWarning
        {
            get => _isWarning;
            set
            {
                _isWarning = value;
                
                RaisePropertyChanged(nameof(IsWarning));
            }
        }

        public bool LocalLoginOnly
        {
            get => _localLoginOnly;
            set
            {
                _localLoginOnly = value;
                
                RaisePropertyChanged(nameof(LocalLoginOnly));
            }
        }

        /// <summary>
        /// There is no backing field: the value lives in the shared settings and is persisted only
        /// when Settings.Save runs, for example in SetLoggedInUser.
        /// </summary>
        public bool RememberMe
        {
            get => Settings.Instance.RememberMe;
            set
            {
                Settings.Instance.RememberMe = value;

                RaisePropertyChanged(nameof(RememberMe));
            }
        }

        #endregion Public Props

        public void ShowCancelLogin()
        {
            // The cancellation message is shown flagged as a warning.
            SetNotifyText(Resources.LoginInfoCancelled, true);
        }

        public void SetNotifyText(string message, bool isWarning)
        {
            this.NotifyText = message;
            this.IsWarning = isWarning;
        }

        /// <summary>
        /// LoginOK and IsLoginRunning raise no change notification, unlike the properties above.
        /// </summary>
        public bool LoginOK { get; set; } = false;

        public bool IsLoginRunning { get; set; } = false;

        #region Internal Methods

        internal void RaiseWorkStartedEvent()
        {
            // The event is raised only when handlers are attached, and each raise gets a new
            // EventArgs.
            if (WorkStarted != null)
            {
                WorkStarted(this, new EventArgs());
            }
        }

        internal void RaiseWorkEndedEvent()
        {
            if (WorkEnded != null)
            {
                WorkEnded(this, new EventArgs());
            }
        }

        public bool ShowSetURL
        {
            get
            {
                // ShowSetURL and the two URL properties below pass the branding values straight
                // through for binding.
                return AppData.Branding.ShowSetURL;
            }
        }

        public string PrivacyPolicyURL
        {
            get
            {
                return AppData.Branding.PrivacyURL;
            }
        }

        public string LicenseURL
        {
            get
            {
                return AppData.Branding.LicenseURL;
            }
        }

        #endregion Internal Methods
    }
}
