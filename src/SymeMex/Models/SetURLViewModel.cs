/*
 * Edits which server the app talks to. Load reads whether the subscription server is in use, and
 * for an own server it shows the stored address trimmed back to its base by GetUrl. Edits through
 * the UseOwnServer and URL setters set IsDirty. Save does nothing unless IsDirty is set; otherwise
 * it validates the address, expands it with SetUrl to the full service path and persists both
 * settings. UseOwnServer is always stored as the inverse of the UseSubsServer setting.
 */
using System;
using System.Collections.Generic;
using SymeMex.Localisation;
using SymeMex.UI;
using SymeMex.Operations.Services;
using System.Linq;

namespace SymeMex.Models
{
    public class SetURLViewModel : BaseViewModel
    {
        public const string SERVICE_FOLDER = "/CyveNexServer";
        public const string SERVICE_ASMX = @"/WebServiceSurveys.asmx";
        /// <summary>
        /// The full suffix "/CyveNexServer/WebServiceSurveys.asmx" is appended to stored addresses
        /// and stripped again for display.
        /// </summary>
        public const string SERVICE_FOLDER_ASMX = SERVICE_FOLDER + SERVICE_ASMX;

        protected bool _useOwnServer = false;
        public bool IsDirty { get; set; }

        public bool UseOwnServer
        {
            get
            {
                return _useOwnServer;
            }
            set
            {
                if (_useOwnServer != value)
                {
                    _useOwnServer = value;
                    RaisePropertyChanged("UseOwnServer");
                    IsDirty = true;
                }

                // Runs on every set, even when the value is unchanged, so turning own server off
                // always clears URL; if URL held text, that also marks the model dirty.
                if (!_useOwnServer)
                {
                    URL = string.Empty;
                }
            }
        }

        internal string _url;
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    RaisePropertyChanged("URL");
                    IsDirty = true;
                }
            }
        }

        public string VersionText
        {
            get { return "Version: " + AppData.Version; }
        }
         
        public void Load()
        {
            // These property sets raise change notifications and set IsDirty, which is why IsDirty
            // is reset at the end of Load.
            UseOwnServer = !BaseService.GetUseSubsServer();

            if (UseOwnServer)
            {
                URL = GetUrl(Settings.Instance.Url);
            }
            IsDirty = false;
        }

        public bool Save()
        {
            bool saved = false;
            bool isValid = true;
            if (this.IsDirty)
            {
                // Checks run in order: empty address, then scheme, then well-formedness; once
                // isValid is false the later checks are skipped.
                if (UseOwnServer && string.IsNullOrWhiteSpace(URL))
                {
                    MessageBox.ShowErrorMessage(Resources.SetURLEnterURLError);
                    isValid = false;
                }
                else if (UseOwnServer && !URL.StartsWith("https://") && !URL.StartsWith("http://"))
                {
                    if (URL.Contains("://"))
                    {
                        isValid = false;
                        MessageBox.ShowErrorMessage(Resources.SetURLInvalidURL);
                    }
                    else
                    {
                        URL = "https://" + URL;
                    }
                }

                if (isValid && UseOwnServer && !Uri.IsWellFormedUriString(URL, UriKind.Absolute))
                {
                    MessageBox.ShowErrorMessage(Resources.SetURLInvalidURL);
                    isValid = false;
                }

                if (isValid)
                {
                    // With an empty URL, SetUrl returns an empty string, because its whitespace
                    // checks skip adding the service path.
                    if (!UseOwnServer)
                    {
                        URL = string.Empty;
                    }

                    string newURL = SetUrl(URL);

                    //if url is changing then delete previously saved files to force download else if already selected then don't update
                    if (newURL != Settings.Instance.Url || UseOwnServer == Settings.Instance.UseSubsServer)
                    {
                        // The second test is true when the mode switches, since the stored flag is
                        // the opposite of UseOwnServer. For example, moving from own server to
                        // subscription server deletes the file even when the address would
                        // otherwise be the same.
                        SurveySaveFile.Delete();
                    }

                    Settings.Instance.Url = newURL;
                    Settings.Instance.UseSubsServer = !UseOwnServer;
                    Settings.Instance.Save();

                    DrabeTor.Info(Resources.SetURLUpdateMessage);
                    saved = true;
                    IsDirty = false;
                }
            }

            return saved;
        }

        public static string GetUrl(string strURL)
        {
            if (strURL.ToLower().EndsWith(SERVICE_FOLDER_ASMX.ToLower()))
            {
                strURL = strURL.Substring(0, strURL.Length - SERVICE_FOLDER_ASMX.Length);
            }
            while (strURL.EndsWith("/"))
            {
                strURL = strURL.Substring(0, strURL.Length - 1);
            }

            return strURL;
        }

        /// <summary>
        /// Builds the stored address from user input. Backslashes become slashes, one trailing
        /// slash goes, and a trailing "/CyveNexServer" is removed before the full service path is
        /// added, so "h/CyveNexServer/" becomes "h/CyveNexServer/WebServiceSurveys.asmx" and not
        /// a doubled folder.
        /// </summary>
        public static string SetUrl(string strURL)
        {
            strURL = strURL.Replace("\\", "/");
            if (strURL.EndsWith("/"))
            {
                strURL = strURL.Remove(strURL.Length - 1, 1);
            }

            if (!string.IsNullOrWhiteSpace(strURL) && strURL.ToLower().EndsWith(SERVICE_FOLDER.ToLower(), StringComparison.Ordinal))
            {
                strURL = strURL.Substring(0, strURL.Length - SERVICE_FOLDER.Length);
            }

            // The whitespace test keeps an empty address empty instead of turning it into the bare
            // service path.
            if (!string.IsNullOrWhiteSpace(strURL) && !strURL.ToLower().EndsWith(SERVICE_FOLDER_ASMX.ToLower(), StringComparison.Ordinal))
            {
                strURL += SERVICE_FOLDER_ASMX;
            }

            return strURL;
        }
    }
}
