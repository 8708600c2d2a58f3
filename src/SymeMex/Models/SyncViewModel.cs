using SymeMex.Localisation;
using SymeMex.Operations.Commands;
using SymeMex.Operations.Services;
using CyveNex;
using SolvaTix;
using System;
using System.Threading;
using System.Threading.Tasks;
using static SymeMex.Localisation.Resources;

namespace SymeMex.Models
{
    /// <summary>
    /// View model for the sync bar of the <see cref="UI.SelectSurveyUI"/>.
    /// </summary>
    public class SyncViewModel : BaseViewModel
    {
        #region Declarations
        #region Commands

        /// <summary>
        /// <see cref="Command" /> to executed the sync task.
        /// </summary>
        private RelayCommand _syncCommand;

        /// <summary>
        /// <see cref="Command" /> to executed the cancel task.
        /// </summary>
        private RelayCommand _cancelCommand;

        #endregion Commands

        #region Variables

        /// <summary>
        /// Holds the flag indicating if a sync is running.
        /// </summary>
        private bool _isSyncRunning;

        /// <summary>
        /// Holds the sync text label.
        /// </summary>
        private string _syncLabelText;

        #endregion Variables

        #endregion Declarations

        #region Events and Handlers

        /// <summary>
        /// Occurs when WorkStarted event is raised by the view model. 
        /// Typically hooked up by the page to update the UI.
        /// </summary>
        public event EventHandler WorkStarted;

        /// <summary>
        /// Occurs when WorkEnded event is raised by the view model. 
        /// Typically hooked up by the page to update the UI.
        /// </summary>
        public event EventHandler WorkEnded;

        /// <summary>
        /// Occurs when SyncCompleted event is raised by the view model. 
        /// Typically hooked up by the page to update the UI.
        /// </summary>
        public event EventHandler SyncCompleted;

        /// <summary>
        /// Occurs when SyncError event is raised by the view model. 
        /// Typically hooked up by the page to update the UI.
        /// </summary>
        public event EventHandler SyncError;

        /// <summary>
        /// Occurs when StartAutoSync event is raised by the view model. 
        /// Typically hooked up by the page to update the UI.
        /// </summary>
        public event EventHandler StartAutoSync;

        #endregion Events and Handlers

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncViewModel"/> class.
        /// </summary>
        public SyncViewModel()
            : base()
        {
            Initialise();
        }

        /// <summary>
        /// Basic initialisation of the view model.
        /// </summary>
        private void Initialise()
        {
            ClearViewModel();
        }

        #endregion Constructors

        #region Properties

        #region Boolean Properties

        /// <summary>
        /// Gets or sets the flag indicating if a sync is running.
        /// </summary>
        /// <value>The flag indicating if a sync is running.</value>
        public bool IsSyncRunning
        {
            get { return _isSyncRunning; }
            set
            {
                // Commands re-query their enabled state whenever this flag changes, so buttons
                // bound to SyncCommand and CancelCommand enable and disable themselves without any
                // other notification.
                _isSyncRunning = value;
                RaisePropertyChanged("IsSyncRunning");

                SyncCommand.ChangeCanExecute();
                CancelCommand.ChangeCanExecute();
            }
        }

        #endregion Boolean Properties

        #region String Properties

        /// <summary>
        /// Gets or sets the sync text label.
        /// </summary>
        /// <value>The sync text label.</value>
        public string SyncLabelText
        {
            get { return _syncLabelText; }
            set
            {
                _syncLabelText = value;
                RaisePropertyChanged("SyncLabelText");
            }
        }

        #endregion String Properties

        #region Command Properties

        /// <summary>
        /// Gets the <see cref="Command" /> bound to when submit buttons is clicked that executes the sync task.
        /// </summary>
        /// <value>The <see cref="Command" />.</value>
        public RelayCommand SyncCommand
        {
            get
            {
                if (_syncCommand == null)
                {
                    // Created lazily so that the IsSyncRunning setter, which the constructor
                    // reaches through ClearViewModel, can call ChangeCanExecute on a command that
                    // already exists.
                    _syncCommand =
                        new RelayCommand(async param => await Sync(), param => CanSync, null);
                }
                return _syncCommand;
            }
        }

        /// <summary>
        /// Gets the <see cref="Command" /> bound to when submit buttons is clicked.
        /// </summary>
        /// <value>The <see cref="Command" />.</value>
        public RelayCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => Cancel(), param => CanCancel(), null);
                }
                return _cancelCommand;
            }
        }

        #endregion Command Properties

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears the view model.
        /// </summary>
        internal void ClearViewModel()
        {
            _syncLabelText = string.Empty;
            // Goes through the property rather than the field so both commands get a CanExecute
            // refresh during construction.
            IsSyncRunning = false;
        }

        /// <summary>
        /// Raises the WorkStarted event.
        /// </summary>
        internal void RaiseWorkStartedEvent()
        {
            DispatchAdapter.Invoke(() =>
            {
                if (WorkStarted == null)
                    return;

                WorkStarted(this, new EventArgs());
            });
        }

        internal void RaiseSyncErrorEvent()
        {
            RaiseSyncErrorEvent(string.Empty);
        }

        /// <summary>
        /// Raises the SyncError event.
        /// </summary>
        internal void RaiseSyncErrorEvent(string message)
        {
            // Setting SyncHasError stops DoSyncTask from running the later upload and download
            // steps and from raising SyncCompleted.
            SyncHasError = true;
            if (string.IsNullOrWhiteSpace(message))
            {
                SyncLabelText = "Sync Error";
            }
            else
            {
                SyncLabelText = message;
            }

            try
            {
                // Cancelling the shared token also aborts any step still running and suppresses
                // the next auto-sync.
                if (TokenSource != null)
                    TokenSource.Cancel();
            }
            catch (Exception ex)
            {
                DrabeTor.Error("RaiseSyncErrorEvent: Could not cancel tokensource", ex);
            }

            if (SyncError == null)
                return;

            // Gather the result logic puts it on another thread, so need to dispatch
            try
            {
                DispatchAdapter.Invoke(() => SyncError(this, new EventArgs()));
            }
            catch (Exception ex)
            {
                DrabeTor.Info($"Could not invoke syncerror: {ex}");
            }
        }

        /// <summary>
        /// Raises the SyncCompleted event.
        /// </summary>
        internal void RaiseSyncCompletedEvent()
        {
            DispatchAdapter.Invoke(() =>
            {
                if (SyncCompleted == null)
                    return;

                SyncCompleted(this, new EventArgs());
            });
        }

        /// <summary>
        /// Raises the WorkEnded event.
        /// </summary>
        internal void RaiseWorkEndedEvent()
        {
            DispatchAdapter.Invoke(() =>
            {
                if (WorkEnded == null)
                    return;

                WorkEnded(this, new EventArgs());
            });
        }

        internal void RaiseStartAutoSyncEvent()
        {
            // Unlike the other raisers this one is not dispatched, so handlers run on whichever
            // thread calls it, which can be a background continuation.
            if (StartAutoSync == null)
                return;

            StartAutoSync(this, new EventArgs());
        }

        internal bool AutoSyncEnabled
        {
            get { return Settings.Instance.AutoSendResponses; }
        }
        internal int SyncTime
        {
            get
            {
                // Falls back to 1 minute when the stored value is below 1 or reading it throws.
                int syncTime = 1;
                try
                {
                    if (SymeMex.Settings.Instance.AutoSyncTime >= 1)
                    {
                        syncTime = SymeMex.Settings.Instance.AutoSyncTime;
                    }

                    // Uses <= rather than <, so exactly 10 also lands here; the result is
                    // unchanged because it stays 10.
                    if (Settings.Instance.UseSubsServer && syncTime <= Constants.DEFAULT_AUTOSYNC_MIN_TIME)
                    {
                        syncTime = Constants.DEFAULT_AUTOSYNC_MIN_TIME; // Min 10 minutes
                    }

                    DrabeTor.Info($"Setting sync time to {syncTime} minutes");
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Resources entry Settings.Instance.AutoSyncTime is invalid", ex);
                }

                // Example: 15 minutes gives 15 * 60 * 1000 = 900000 ms. Values over about 35791
                // minutes overflow int.
                return syncTime * 60 * 1000; // < convert to milliseconds
            }
        }

        #region Sync

        /// <summary>
        /// Determines if sync can be executed.
        /// </summary>
        /// <returns><c>true</c>, if the sync view model requirements are fulfilled,
        /// <c>false</c> otherwise.</returns>
        public bool CanSync => !Settings.Instance.DemoMode && UsersData.Instance.IsLoggedIn() && !IsSyncRunning;

        /// <summary>
        /// Executes the sync task.
        /// </summary>
        /// <returns></returns>
        public async Task Sync()
        {
            // CanSync is false in demo mode, when nobody is logged in, or while a sync already
            // runs, so repeated taps are ignored.
            if (!CanSync) return;

            IsSyncRunning = true;

            // A manual sync while the auto-sync delay is pending cancels the old token, which ends
            // that wait without raising StartAutoSync again.
            if (IsAutoSyncTimerRunning) // If sync was started manually stop sync waiting.
            {
                await Task.Run(() => TokenSource.Cancel());
            }

            await DoSyncTask();
        }

        public bool SyncHasError { get; set; } = false;
        private async Task DoSyncTask()
        {
            // Each run gets a fresh token source, so a cancel from an earlier run does not affect
            // this one. Cancel and RaiseSyncErrorEvent act on whichever source is current.
            TokenSource = new CancellationTokenSource();
            CancellationToken token = TokenSource.Token;

            try
            {
                IsSyncRunning = true;
                SyncHasError = false;
                RaiseWorkStartedEvent();

                token.ThrowIfCancellationRequested();

                if (!AppData.Network.CheckConnection(UsersData.Instance.LoggedInUser?.Url))
                {
                    RaiseSyncErrorEvent(SyncLabelNoConnection);
                } else
                {
                    await Task.Run(() => EncryptionKeyService.CheckEncryptionKey(token), token);

                    // Each step is skipped once an earlier step has reported an error or the run
                    // has been cancelled. The order is key check, then upload, then download.
                    if (!SyncHasError && !token.IsCancellationRequested)
                        await Task.Run(() => ResultsUploadService.SendResults(token), token);

                    if (!SyncHasError && !token.IsCancellationRequested)
                        await Task.Run(() => SurveyUpdateService.DownloadSurveys(token), token);
                }

                // Raised only when no error was reported and the run was not cancelled.
                if (!SyncHasError && !token.IsCancellationRequested)
                    RaiseSyncCompletedEvent();

                // Keeps the running state visible for 7 seconds after the work so the result label
                // can be read before WorkEnded fires.
                await Task.Run(() => Task.Delay(7000).Wait());

                // A run cancelled and followed by a newer one leaves the work, the flags and the
                // auto-sync to that run.
                if (TokenSource.Token != token)
                    return;

                RaiseWorkEndedEvent();

                // Both flags are cleared before the auto-sync wait, so CanSync is true again
                // during the wait and a manual sync can interrupt it.
                SyncHasError = false; // < reset
                IsSyncRunning = false;

                if (AutoSyncEnabled)
                {
                    IsAutoSyncTimerRunning = true;
                    try
                    {
                        await Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // The wait ends early when the token is cancelled. The exception
                                // is swallowed here, and the check below then decides not to
                                // restart.
                                Task.Delay(SyncTime, token).Wait();
                            }
                            catch
                            {
                                DrabeTor.Info("Cancelling auto-sync.");
                            }
                        }, token);
                    }
                    catch
                    {
                        DrabeTor.Info("Cancelling auto-sync.");
                    }

                    IsAutoSyncTimerRunning = false;
                    // StartAutoSync is raised only when the full interval passed uncancelled.
                    // XFormsApp's handler then starts the next sync when CanAutoSync allows, so the syncs repeat.
                    if (!token.IsCancellationRequested)
                        RaiseStartAutoSyncEvent();
                }
            } catch (Exception ex)
            {
                // Any unexpected failure, a cancelled step among them, is logged; unless a newer run
                // has taken over, the running flags are reset so the commands become usable again
                // and the work ends.
                DrabeTor.Error("Exception whilst syncing", ex);
                if (TokenSource.Token != token)
                    return;
                IsAutoSyncTimerRunning = false;
                IsSyncRunning = false;
                RaiseWorkEndedEvent();
            }
        }

        public bool CanAutoSync()
        {
            // Auto-sync needs the battery strictly above the configured limit. At 20% with a limit
            // of 20, no auto-sync runs.
            return !IsSyncRunning
                && AutoSyncEnabled
                && AppData.Battery.RemainingChargePercent > SymeMex.Settings.Instance.BatteryPercent
                && !IsAutoSyncTimerRunning;
        }

        public bool IsAutoSyncTimerRunning { get; set; }

        internal bool CanCancel()
        {
            return IsSyncRunning || IsAutoSyncTimerRunning;
        }

        internal void Cancel()
        {
            if (IsSyncRunning || IsAutoSyncTimerRunning)
            {
                if (TokenSource != null)
                {
                    // The flags are cleared immediately, before the cancelled tasks actually stop.
                    // A new sync can therefore start while the old steps are still unwinding; the
                    // old run then leaves the flags to the new one.
                    TokenSource.Cancel();
                    IsSyncRunning = false;
                    IsAutoSyncTimerRunning = false;
                }
                else
                {
                    DrabeTor.Info("Cancelling AutoSync: TokenSource was null");
                }
            }
        }

        #endregion Sync

        #endregion Methods
    }
}
