using System;
using CyveNex;
using SolvaTix;
using SymeMex.Droid;
using SymeMex.Localisation;
using SymeMex.Models;

namespace SymeMex.Operations.Services
{
    /// <summary>
    /// What the login and sync services share: the view models they report to, the replies
    /// that reach the login message and the sync label, and the server connection of a user.
    /// </summary>
    public class BaseService
    {
        /// <summary>
        /// Replies to the pages, numbered like the message constants in SyncMessageConstants.
        /// </summary>
        public enum ReplyCode : uint
        {
            LoginSuccess = SyncMessageConstants.WM_USER_REMOTE_LOGIN_SUCCESS,
            LoginSuccessSetUpAccount = SyncMessageConstants.WM_USER_LOGIN_SUCCESS,
            Connecting = SyncMessageConstants.WM_USER_REMOTE_LOGIN_START_SUCCESS,
            ConnectionFailure = SyncMessageConstants.WM_USER_REMOTE_LOGIN_NO_CONNECTION,
            LoginFailed = SyncMessageConstants.WM_USER_REMOTE_LOGIN_FAILED,
            LoginFailureCheckUsername = SyncMessageConstants.WM_USER_REMOTE_LOGIN_INVALID_USER,
            LoginInvalid = SyncMessageConstants.WM_USER_LOGIN_FAILED,
            EncryptionKeyComplete = SyncMessageConstants.WM_USER_DOWNLOAD_KEY_SUCCESS,
            EncryptionKeyFailed = SyncMessageConstants.WM_USER_DOWNLOAD_KEY_NO_CONNECTION,
            DownloadEncryptionKeyFailed = SyncMessageConstants.WM_USER_DOWNLOAD_KEY_FAILED
        }

        protected static LoginViewModel LoginViewModel => Utils.Locator.Login;

        protected static SyncViewModel SyncModel => Utils.Locator.Sync;

        protected static UserInfo Currentuser => GetUserInfo(UsersData.Instance.LoggedInUser);

        /// <summary>
        /// Shows the reply on the login page (login replies) or in the sync label (sync replies).
        /// The value is the message's count or error code; no text shows it.
        /// </summary>
        public static void SendReply(uint code, uint? value)
        {
            switch (code)
            {
                case (uint)ReplyCode.LoginSuccess:
                case (uint)ReplyCode.LoginSuccessSetUpAccount:
                    ShowLoginReply(string.Empty, false);
                    break;
                case (uint)ReplyCode.Connecting:
                    ShowLoginReply(Resources.LoginInfoWait, false);
                    break;
                case (uint)ReplyCode.ConnectionFailure:
                    ShowLoginReply(Resources.LoginInfoNoConnection, true);
                    break;
                case (uint)ReplyCode.LoginFailed:
                    ShowLoginReply(Resources.LoginInfoFailed, true);
                    break;
                case (uint)ReplyCode.LoginFailureCheckUsername:
                    ShowLoginReply(Resources.LoginInfoCheckUsername, true);
                    break;
                case (uint)ReplyCode.LoginInvalid:
                    ShowLoginReply(Resources.LoginInfoInvalid, true);
                    break;
                case (uint)ReplyCode.EncryptionKeyFailed:
                case SyncMessageConstants.WM_USER_SURVEY_UPDATE_NO_CONNECTION:
                case SyncMessageConstants.WM_USER_RESULTS_NO_CONNECTION:
                    SendReplyString(code, Resources.SyncLabelNoConnection);
                    break;
                case (uint)ReplyCode.DownloadEncryptionKeyFailed:
                    SendReplyString(code, Resources.SyncLabelDownloadKeyFailed);
                    break;
                case SyncMessageConstants.WM_USER_SURVEY_UPDATE_LOGIN_FAILED:
                case SyncMessageConstants.WM_USER_RESULTS_UPLOAD_LOGIN_FAILED:
                    SendReplyString(code, Resources.LoginInfoFailed);
                    break;
                case SyncMessageConstants.WM_USER_RESULTS_UPLOAD_FAILED:
                    SendReplyString(code, Resources.SyncLabelUploadFailed);
                    break;
                case SyncMessageConstants.WM_USER_SURVEY_UPDATE_TIMEOUT:
                    SendReplyString(code, Resources.SyncLabelDownloadSurveysError);
                    break;
            }
        }

        /// <summary>
        /// Puts the text in the sync label; a null text leaves the label as it is.
        /// </summary>
        public static void SendReplyString(uint code, string text)
        {
            DrabeTor.Info("Reply " + code + ": " + text);
            if (text != null)
                DispatchAdapter.Invoke(() => SyncModel.SyncLabelText = text);
        }

        static void ShowLoginReply(string text, bool isWarning)
        {
            DispatchAdapter.Invoke(() => LoginViewModel.SetNotifyText(text, isWarning));
        }

        public static bool GetUseSubsServer()
        {
            return Settings.Instance.UseSubsServer;
        }

        /// <summary>
        /// The server address stored for the user, or an empty string.
        /// </summary>
        public static string GetCachedUrl(string username)
        {
            return UsersData.Instance.GetUserDetails(username)?.Url ?? string.Empty;
        }

        public static string GetCurrentUserUrl()
        {
            return UsersData.Instance.LoggedInUser?.Url;
        }

        public static SyncServiceClient GetCurrentUserConnection()
        {
            return GetClient(GetCurrentUserUrl());
        }

        public static SyncServiceClient GetConnection(string username)
        {
            return GetClient(GetCachedUrl(username));
        }

        /// <summary>
        /// No client without an address.
        /// </summary>
        static SyncServiceClient GetClient(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            return CyveNex.WebServices.WebServiceSSLHelper.CreateWebService(url);
        }

        public static UserInfo GetUserInfo(User user)
        {
            return new UserInfo
            {
                UserName = user.Username,
                EncryptedPassword = user.EncryptedPassword,
                DeviceId = DeviceId.Instance.GetDeviceId()
            };
        }
    }
}
