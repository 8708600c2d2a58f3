/*
 * Validates numeric text fields against optional bounds and connects the settings screen to the
 * shared Settings singleton. LoadDetails copies stored values into bindable properties, numbers as
 * text, and substitutes resource defaults for blank text. The UI then edits those properties, each
 * of which raises a change notification. The Save methods run Validator.ValidateNumber on the text
 * before int.Parse, write the results back and call Settings.Instance.Save. SaveAllSettings chains
 * survey, sync and security saves with short-circuit &&, and SaveSyncSettings also restarts
 * auto-sync through the shared Utils.Locator.Sync view model when its schedule changed.
 */
using SymeMex.Localisation;
using CyveNex;
using SolvaTix;
using System;
using System.Windows.Input;
using static SymeMex.Localisation.Resources;

namespace SymeMex.Models
{
    public static class Validator
    {
        /// <summary>
        /// Returns false when value is not an integer or lies outside the given bounds. A blank
        /// minValueString or maxValueString means no bound on that side, and bounds that fail to
        /// parse are only logged, with the value accepted. The not-a-number message is shown
        /// whatever bShowMessageBox is; the flag only governs the range messages.
        /// </summary>
        public static bool ValidateNumber(string fieldlabel, string value, string minValueString, string maxValueString, bool bShowMessageBox = true)
        {
            int valueAsInt;
            // These starting values are read only when the matching bound string is non-blank and
            // parsed, so the 1 never reaches a comparison.
            int minValue = 1;
            int maxValue = 1;
            // TryParse fails on null, blank, decimal text such as "2.5" and numbers beyond the int
            // range, all of which lead to the not-a-number message below.
            bool bSuccess = int.TryParse(value, out valueAsInt);

            bool minSuccess = true;
            if (!String.IsNullOrWhiteSpace(minValueString))
            {
                minSuccess = int.TryParse(minValueString, out minValue);
            }

            bool maxSuccess = true;
            if (!String.IsNullOrWhiteSpace(maxValueString))
            {
                maxSuccess = int.TryParse(maxValueString, out maxValue);
            }

            // Messages are built as label plus resource text, so a missing label becomes "Field "
            // and a trailing colon is dropped, turning "Battery:" into "Battery".
            if (String.IsNullOrEmpty(fieldlabel))
            {
                fieldlabel = "Field ";
            }
            else
            {
                fieldlabel = fieldlabel.Replace(":", "");
            }

            if (!bSuccess)
            {
                UI.MessageBox.ShowErrorMessage(fieldlabel + ValidateIsNotNumber);
                return false;
            }

            // A bound resource that is not a number cannot be enforced, so the value is logged and
            // accepted rather than rejected.
            if (!minSuccess || !maxSuccess)
            {
                DrabeTor.Info(ValidateParsingError1 + fieldlabel + ValidateParsingError2);
                return true;
            }

            // Both bounds are inclusive: with min "10" and max "100", the value "5" fails, while
            // "10" and "100" pass.
            if (!String.IsNullOrWhiteSpace(minValueString) && !String.IsNullOrWhiteSpace(maxValueString))
            {
                if (valueAsInt < minValue || valueAsInt > maxValue)
                {
                    if (bShowMessageBox)
                    {
                        UI.MessageBox.ShowErrorMessage(String.Format(ValidateBetween, fieldlabel, minValue.ToString(), maxValue.ToString()));
                    }
                    return false;
                }
            }

            // Only a lower bound is given: with min "1", the value "0" fails and "1" passes.
            if (String.IsNullOrWhiteSpace(maxValueString) && !String.IsNullOrWhiteSpace(minValueString) && valueAsInt < minValue)
            {
                if (bShowMessageBox)
                {
                    UI.MessageBox.ShowErrorMessage(String.Format(ValidateGreaterThan, fieldlabel, minValue.ToString()));
                }
                return false;
            }

            if (String.IsNullOrWhiteSpace(minValueString) && !String.IsNullOrWhiteSpace(maxValueString) && valueAsInt > maxValue)
            {
                if (bShowMessageBox)
                {
                    UI.MessageBox.ShowErrorMessage(String.Format(ValidateLessThan, fieldlabel, maxValue.ToString()));
                }
                return false;
            }

            // Also reached when neither bound was given, so any integer passes.
            return true;
        }
    }

	/// <summary>
	/// View model for the <see cref="UI.SettingsUI" />.
	/// </summary>
	public class SettingsViewModel : BaseViewModel
	{
        #region Declarations

        #region Booleans
        /// <summary>
        /// The numeric settings are held as raw text so that whatever the user typed can be kept,
        /// shown and validated before it is parsed and saved.
        /// </summary>
        private bool _kioskmode;
        private SubmitMessage _submitMessageType;
        private string _submitMessage;
        private string _submitHeading;
        private bool _submitMessageEnabled;

        private bool _useSurveySettings;
        private bool _useTimeout;
        private string _idleTimeout;
        private bool _submitPartial;
        private string _timeoutMessageTime;
        private string _timeoutMessage;
        private bool _autoSubmitLast;
        private string _autoSubmitTime;

        private bool _autoSendResponses;
        private string _autoSyncTime;
        private string _syncNoResponses;
        private string _batteryPercent;
        private bool _enableAppTimeout;
        #endregion Booleans
        #endregion Declarations

        #region Properties
        public bool IsExitingScreen { get; set; }

        public bool KioskMode
        {
            get { return _kioskmode; }
            set
            {
                _kioskmode = value;
                RaisePropertyChanged("KioskMode");
            }
        }

        /// <summary>
        /// The setter refreshes the heading, message and editability through SetSubmitMessageText
        /// each time the type changes.
        /// </summary>
        public SubmitMessage SubmitMessageType
        {
            get { return _submitMessageType; }
            set
            {
                _submitMessageType = value;
                RaisePropertyChanged("SubmitMessageType");
                SetSubmitMessageText();
            }
        }

        public string SubmitMessage
        {
            get { return _submitMessage; }
            set
            {
                _submitMessage = value;
                RaisePropertyChanged("SubmitMessage");
            }
        }

        public string SubmitHeading
        {
            get { return _submitHeading; }
            set
            {
                _submitHeading = value;
                RaisePropertyChanged("SubmitHeading");
            }
        }

        /// <summary>
        /// True means the message can be edited, which is only the case for
        /// the custom type.
        /// </summary>
        public bool SubmitMessageEnabled
        {
            get { return _submitMessageEnabled; }
            set
            {
                _submitMessageEnabled = value;
                RaisePropertyChanged("SubmitMessageEnabled");
            }
        }

        /// <summary>
        /// eNone blanks the texts and eCustom loads the stored custom message. Any other type shows
        /// the resource default. Switching away from custom and back reloads the saved custom text,
        /// not the text typed before the switch.
        /// </summary>
        public void SetSubmitMessageText()
        {
            if (_submitMessageType == SymeMex.SubmitMessage.eNone)
            {
                SubmitHeading = string.Empty;
                SubmitMessage = string.Empty;
                SubmitMessageEnabled = false;
                return;
            }

            if (_submitMessageType == SymeMex.SubmitMessage.eCustom)
            {
                SubmitHeading = "Custom Message:";
                SubmitMessage = Settings.Instance.SubmitMessage;
                SubmitMessageEnabled = true;
            }
            else
            {
                SubmitHeading = "Default Message:";
                SubmitMessage = SubmitMessageDefault;
                SubmitMessageEnabled = false;
            }
        }

        public bool UseSurveySettings
        {
            get { return _useSurveySettings; }
            set
            {
                _useSurveySettings = value;
                RaisePropertyChanged("UseSurveySettings");
            }
        }

        public bool UseIdleTimeout
        {
            get { return _useTimeout; }
            set
            {
                _useTimeout = value;
                RaisePropertyChanged("UseIdleTimeout");
            }
        }

        public string IdleTimeout
        {
            get { return _idleTimeout; }
            set
            {
                _idleTimeout = value;
                RaisePropertyChanged("IdleTimeout");
            }
        }

        public bool SubmitPartial
        {
            get { return _submitPartial; }
            set
            {
                _submitPartial = value;
                RaisePropertyChanged("SubmitPartial");
            }
        }

        public string TimeoutMessageTime
        {
            get { return _timeoutMessageTime; }
            set
            {
                _timeoutMessageTime = value;
                RaisePropertyChanged("TimeoutMessageTime");
            }
        }

        public string TimeoutMessage
        {
            get { return _timeoutMessage; }
            set
            {
                _timeoutMessage = value;
                RaisePropertyChanged("TimeoutMessage");
            }
        }

        public bool AutoSubmitLast
        {
            get { return _autoSubmitLast; }
            set
            {
                _autoSubmitLast = value;
                RaisePropertyChanged("AutoSubmitLast");
            }
        }

        public string AutoSubmitTime
        {
            get { return _autoSubmitTime; }
            set
            {
                _autoSubmitTime = value;
                RaisePropertyChanged("AutoSubmitTime");
            }
        }

        public bool AutoSendResponses
        {
            get { return _autoSendResponses; }
            set
            {
                _autoSendResponses = value;
                RaisePropertyChanged("AutoSendResponses");
            }
        }

        public string AutoSyncTime
        {
            get { return _autoSyncTime; }
            set
            {
                _autoSyncTime = value;
                RaisePropertyChanged("AutoSyncTime");
            }
        }

        public string SyncNoResponses
        {
            get { return _syncNoResponses; }
            set
            {
                _syncNoResponses = value;
                RaisePropertyChanged("SyncNoResponses");
            }
        }

        public string BatteryPercent
        {
            get { return _batteryPercent; }
            set
            {
                _batteryPercent = value;
                RaisePropertyChanged("BatteryPercent");
            }
        }

        public bool EnableAppTimeout
        {
            get { return _enableAppTimeout; }
            set
            {
                _enableAppTimeout = value;
                RaisePropertyChanged("EnableAppTimeout");
            }
        }        
        #endregion Properties

        #region Biometrics

        /// <summary>
        /// Mirrors BiometricsViewModel.BiometricsAvailable, and the other biometrics flags below
        /// build on it for bindings.
        /// </summary>
        public bool ShowBiometricsSection
        {
            get
            {
                return BiometricsViewModel.BiometricsAvailable;
            }
        }

        public bool HideBiometricsSection
        {
            get
            {
                return !ShowBiometricsSection;
            }
        }

        public bool ShowSwitchBiometricsLabel
        {
            get
            {
                // True when biometrics are enabled and registered to a user other than the
                // logged-in one. Short-circuit evaluation reads LoggedInUser.Id only after the
                // earlier conditions hold.
                return ShowBiometricsSection && Settings.Instance.EnableBiometrics && Settings.Instance.BiometricsUser != Guid.Empty && Settings.Instance.BiometricsUser != UsersData.Instance.LoggedInUser.Id;
            }
        }

        public bool ShowFingerprintText
        {
            get
            {
                return ShowBiometricsSection && BiometricsViewModel.IsFingerprintID;
            }
        }

        #endregion Biometrics

        #region Methods
        /// <summary>
        /// Fills every property from Settings.Instance, so it is called before the screen shows
        /// values. The setters raise change notifications for each field.
        /// </summary>
        public void LoadDetails()
        {
            KioskMode = Settings.Instance.KioskMode;
            AutoSendResponses = Settings.Instance.AutoSendResponses;
            UpdateField("AutoSyncTime", Settings.Instance.AutoSyncTime.ToString(), SettingsDefaultAutoSyncTime);
            UpdateField("SyncNoResponses", Settings.Instance.SyncNoResponses.ToString(), SettingsDefaultSyncEvery);
            UpdateField("BatteryPercent", Settings.Instance.BatteryPercent.ToString(), SettingsDefaultSyncBattery);
            UseSurveySettings = Settings.Instance.UseSurveySettings;
            UseIdleTimeout = Settings.Instance.UseIdleTimeout;
            UpdateField("IdleTimeout", Settings.Instance.IdleTimeout.ToString(), SettingsDefaultIdle);
            SubmitPartial = Settings.Instance.SubmitPartial;
            AutoSubmitLast = Settings.Instance.AutoSubmitLast;
            UpdateField("AutoSubmitTime", Settings.Instance.AutoSubmitTime.ToString(), SettingsDefaultSubmitTime);
            // The SubmitMessageType setter has already refreshed the message texts, so the
            // following call repeats that work with the same result.
            SubmitMessageType = Settings.Instance.SubmitMessageType;
            SetSubmitMessageText();
            UpdateField("TimeoutMessageTime", Settings.Instance.TimeoutMessageTime.ToString(), SettingsDefaultTimeoutMessageTime);
            UpdateField("TimeoutMessage", Settings.Instance.TimeoutMessage, SettingsDefaultTimeoutMessage);
            EnableAppTimeout = Settings.Instance.EnableAppTimeout;
        }

        /// <summary>
        /// If the value of the field is blank string, use the default value.
        /// </summary>
        /// <param name="value">The value.</param>
        private void UpdateField(string fieldname, string value, string defaultValue)
        {
            // The property is looked up by name, so fieldname must match a public property of this
            // class exactly. Setting it through reflection runs the setter, so a change
            // notification is still raised.
            var prop = GetType().GetProperty(fieldname);
            if (string.IsNullOrWhiteSpace(value))
            {
                prop.SetValue(this, defaultValue);
                return;
            }
            prop.SetValue(this, value);
        }

        /// <summary>
        /// Resets every field to its resource default and saves at once. Boolean.Parse accepts only
        /// "True" or "False" (case-insensitive) and throws FormatException on any other resource
        /// text.
        /// </summary>
        public void SetDefaults()
        {
            KioskMode = Boolean.Parse(SettingsDefaultKioskMode);
            AutoSendResponses = Boolean.Parse(SettingsDefaultAutoSendResponses);
            AutoSyncTime = SettingsDefaultAutoSyncTime;
            SyncNoResponses = SettingsDefaultSyncEvery;
            BatteryPercent = SettingsDefaultSyncBattery;
            UseSurveySettings = Boolean.Parse(SettingsDefaultUseSurveySettings);
            UseIdleTimeout = Boolean.Parse(SettingsDefaultUseIdleTimeout);
            IdleTimeout = SettingsDefaultIdle;
            SubmitPartial = Boolean.Parse(SettingsDefaulSubmitPartial);
            AutoSubmitLast = Boolean.Parse(SettingsDefaultAutoSubmitLast);
            AutoSubmitTime = SettingsDefaultSubmitTime;
            SubmitMessageType = SymeMex.SubmitMessage.eDefault;
            SetSubmitMessageText();
            TimeoutMessageTime = SettingsDefaultTimeoutMessageTime;
            TimeoutMessage = SettingsDefaultTimeoutMessage;
            EnableAppTimeout = Boolean.Parse(SettingsDefaultEnableAppTimeout);
            // The result is not checked, so if a default fails validation, that group and the
            // groups after it in SaveAllSettings are not written, while the screen still shows the
            // defaults.
            SaveAllSettings();
        }

        /// <summary>
        /// Validates and saves all settings.
        /// </summary>
        /// <returns></returns>
        public bool SaveAllSettings()
        {
            // Short-circuit order matters: sync settings are saved only if survey settings
            // validated and saved, and security only if both did. Each group calls
            // Settings.Instance.Save separately.
            return SaveSurveySettings() && SaveSyncSettings() && SaveSecuritySettings();
        }

        #region Sync Settings
        /// <summary>
        /// Each ValidateNumber call comes before "&amp;&amp; bCanSave", so every field is checked
        /// and shows its message even after an earlier one failed.
        /// </summary>
        public bool ValidateSyncSettings()
        {
            bool bCanSave = true;
            //The method parses the number too, so the already parsed number doesn't have to be returned
            bCanSave =  Validator.ValidateNumber(SettingsLabelSyncBattery, _batteryPercent, SettingsMinSyncBattery, SettingsMaxSyncBattery, true) && bCanSave;
            bCanSave = Validator.ValidateNumber(SettingsLabelSyncEvery, _syncNoResponses, SettingsMinSyncEvery, String.Empty, true) && bCanSave;
            // The default sync interval doubles as its lower bound, so a value below the default
            // is rejected.
            bCanSave = Validator.ValidateNumber(SettingsLabelAutoSyncTime, _autoSyncTime, SettingsDefaultAutoSyncTime, String.Empty, true) && bCanSave;
            
            return bCanSave;
        }

        /// <summary>
        /// Validates and saves only sync settings.
        /// </summary>
        /// <returns></returns>
        public bool SaveSyncSettings()
        {
            // Nothing is written unless all three numbers validated, so the int.Parse calls below
            // get text that ValidateNumber already parsed successfully.
            if (!ValidateSyncSettings()) return false;     
           
            // The stored values are captured before being overwritten so the change check below
            // can compare old and new. The interval is compared as text, so a typed "05" against a
            // stored 5 counts as a change.
            var autoSend = Settings.Instance.AutoSendResponses;
            var autoSendTime = Settings.Instance.AutoSyncTime.ToString();

            Settings.Instance.KioskMode = KioskMode;
            Settings.Instance.AutoSendResponses = AutoSendResponses;
            Settings.Instance.AutoSyncTime = int.Parse(AutoSyncTime);
            Settings.Instance.SyncNoResponses = int.Parse(SyncNoResponses);
            Settings.Instance.BatteryPercent = int.Parse(BatteryPercent);
            Settings.Instance.Save();

            // When the auto-send flag or the interval changed and no sync is running, a waiting
            // auto-sync timer is cancelled and, if auto-send is now on, StartAutoSync restarts it
            // with the new interval. A running sync reads AutoSyncEnabled and SyncTime from
            // Settings when it finishes, so the new values take effect then.
            if (autoSend != AutoSendResponses || autoSendTime != AutoSyncTime)
            {
                if (!Utils.Locator.Sync.IsSyncRunning)
                {
                    Utils.Locator.Sync.Cancel(); // < Cancel if sync is waiting.
                    if (AutoSendResponses)
                    {
                        Utils.Locator.Sync.RaiseStartAutoSyncEvent();
                    }
                }
            }
            
            return true;
        }
        #endregion Sync Settings

        #region Survey Settings
        /// <summary>
        /// The numeric fields are checked first, and the custom-message check runs only if they
        /// pass, so at most one kind of message appears per attempt.
        /// </summary>
        public bool ValidateSurveySettings()
        {
            bool bCanSave = true;

            //The method parses the number too, so the already parsed number doesn't have to be returned
            bCanSave = Validator.ValidateNumber(SettingsLabelIdle, _idleTimeout, SettingsMinIdle, String.Empty, true) && bCanSave;
            bCanSave = Validator.ValidateNumber(SettingsLabelSubmitTime, _autoSubmitTime, SettingsMinSubmitTime, String.Empty, true) && bCanSave;
            bCanSave = Validator.ValidateNumber(SettingsLabelCountdownTime, _timeoutMessageTime, SettingsMinTimeoutMessageTime, String.Empty, true) && bCanSave;

            // A custom type with a blank message is rejected. The other types supply their own
            // text, so they need no check here.
            if (bCanSave && SubmitMessageType == SymeMex.SubmitMessage.eCustom && string.IsNullOrWhiteSpace(SubmitMessage))
            {
                UI.MessageBox.ShowMessage(SettingsSubmitMessageError);
                bCanSave = false;
            }

            return bCanSave;
        }

        public bool SaveSurveySettings()
        {
            // Validation comes first so that no survey setting is written when any of them is
            // invalid.
            if (!ValidateSurveySettings()) return false;

            Settings.Instance.UseSurveySettings = UseSurveySettings;
            Settings.Instance.UseIdleTimeout = UseIdleTimeout;
            Settings.Instance.IdleTimeout = int.Parse(IdleTimeout);
            Settings.Instance.SubmitPartial = SubmitPartial;
            Settings.Instance.AutoSubmitLast = AutoSubmitLast;
            Settings.Instance.AutoSubmitTime = int.Parse(AutoSubmitTime);
            Settings.Instance.SubmitMessageType = SubmitMessageType;
            // Only a custom message is stored, so the default or empty text shown for the other
            // types does not overwrite the saved custom one.
            if (SubmitMessageType == SymeMex.SubmitMessage.eCustom)
                Settings.Instance.SubmitMessage = SubmitMessage;
            Settings.Instance.TimeoutMessageTime = int.Parse(TimeoutMessageTime);
            // The countdown message is stored without validation. A blank message is replaced with
            // the resource default the next time LoadDetails runs.
            Settings.Instance.TimeoutMessage = TimeoutMessage;
            Settings.Instance.Save();
            return true;
        }
        #endregion Survey Settings

        /// <summary>
        /// There are no numeric fields here, so this group always saves and returns true.
        /// </summary>
        public bool SaveSecuritySettings()
        {
            Settings.Instance.EnableAppTimeout = EnableAppTimeout;
            Settings.Instance.Save();
            return true;
        }
        #endregion Methods

        #region Commands
        public ICommand ValidateCommand { get; private set; }
        #endregion Commands
    }
}
