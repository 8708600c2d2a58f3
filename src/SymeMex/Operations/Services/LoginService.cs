/*
 * Logs a user in, either against the sync server or from locally stored user data, and reports
 * each outcome to the UI through SendReply codes. Login checks the view model's fields and calls
 * LocalLogin when local-only is chosen or there is no network, and RemoteLogin otherwise.
 * RemoteLogin resolves the server address and builds a User. It then calls AttemptRemoteLogin,
 * which reaches the service through ClientLogin and ServerUserLogin and may ask for one retry when
 * the server reports the user as moved. GetURL asks SnapMembership for a user's sync service path;
 * it is used both to find an address and to follow a move.
 */
using System;
using System.Net;
using System.ServiceModel;
using SymeMex;
using SymeMex.Localisation;
using CyveNex;
using CyveNex.WebServices;
using SolvaTix;
using SymeMex.Droid;
using Plugin.CurrentActivity;
using Android.App;
using Android.Content;
using Android.OS;

namespace SymeMex.Operations.Services
{
    public class LoginService : BaseService
    {
        /// <summary>
        /// Server User Login
        /// </summary>
        /// <param name="userToLogin">The user login.</param>
        /// <returns></returns>
        private static REPLY_CODES ServerUserLogin(ref User userToLogin, SyncServiceClient client)
        {
            // Starts as UNKNOWNFAILURE, which the catch also sets for any exception that is not a
            // connection failure.
            REPLY_CODES Result = REPLY_CODES.UNKNOWNFAILURE;
            string sessionKey = string.Empty;
            try
            {
                int replyCode = 0;
                // The service writes its result into replyCode, which is cast straight to
                // REPLY_CODES, so the service's numbers must match that enum; the session key
                // returned is not kept.
                client.IntUserLogin(userToLogin.Username, userToLogin.EncryptedPassword, DeviceId.Instance.GetDeviceId(), false, out replyCode, out sessionKey);
                Result = (REPLY_CODES)replyCode;
            }
            catch (Exception ex)
            {
                // EndpointNotFoundException and WebException become CONNECTION_FAILURE, so a
                // separate reply code is sent for them below.
                if (ex is EndpointNotFoundException || ex is WebException)
                {
                    DrabeTor.Error("Endpoint Not Found error (RemoteLogin)", ex);
                    DrabeTor.Info("RemoteLogin:Connection Failed");
                    Result = REPLY_CODES.CONNECTION_FAILURE;
                }
                else
                {
                    DrabeTor.Error("Exception whilst logging in (RemoteLogin)", ex);
                    Result = REPLY_CODES.UNKNOWNFAILURE;
                }
            }

            // Every result gets a reply here, with anything other than SUCCESS or
            // CONNECTION_FAILURE (USER_MOVED and USER_DISABLED included) sent as LoginFailed;
            // AttemptRemoteLogin then sends a further reply for the same code.
            if (Result == REPLY_CODES.SUCCESS)
            {
                SendReply((uint)ReplyCode.LoginSuccess, 0);
            }
            else if (Result == REPLY_CODES.CONNECTION_FAILURE)
            {
                SendReply((uint)ReplyCode.ConnectionFailure, 0);
            }
            else
            {
                SendReply((uint)ReplyCode.LoginFailed, 0);
            }
            return Result;
        }

        /// <summary>
        /// Gets the URL.
        /// </summary>
        /// <returns></returns>
        public static REPLY_CODES GetURL(string userName, out string url)
        {
            // url is empty on every failure path, both when the lookup returns blank and when it
            // throws.
            url = string.Empty;
            REPLY_CODES reply_code = REPLY_CODES.LOGINFAILED;
            try
            {
                SnapMembership.SnapMembership snapSingleSignOn = new SnapMembership.SnapMembership();
                url = snapSingleSignOn.GetSyncServicePath(userName, "WH");
                // A null or whitespace path counts as an unknown user (LOGINFAILED), not as a
                // connection problem.
                if (string.IsNullOrWhiteSpace(url))
                {
                    reply_code = REPLY_CODES.LOGINFAILED;
                }
                else
                {
                    reply_code = REPLY_CODES.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Connection exceptions give CONNECTION_FAILURE; any other exception is treated
                // like an unknown user.
                if (ex is EndpointNotFoundException || ex is WebException)
                {
                    DrabeTor.Error("QuerySnapSingleSignOnForUrl: Returning Connection Error", ex);
                    reply_code = REPLY_CODES.CONNECTION_FAILURE;
                }
                else
                {
                    DrabeTor.Error("QuerySnapSingleSignOnForUrl: Exception getting sync service path: " + ex);
                    reply_code = REPLY_CODES.LOGINFAILED;
                }
                url = string.Empty;
            }
            return reply_code;
        }

        /// <summary>
        /// Login Final method. Manages the "all login" and local login scenario.
        /// </summary>
        public static void Login()
        {
            try
            {
                // The warning flag and wait text are reset on each attempt before any checks, so
                // an earlier failure message is replaced.
                LoginViewModel.IsWarning = false;
                LoginViewModel.NotifyText = Resources.LoginInfoWait;

                //pre-chequing conditions
                if (String.IsNullOrWhiteSpace(LoginViewModel.Username) || String.IsNullOrWhiteSpace(LoginViewModel.Password))
                {
                    // Either field being blank stops the login with LoginInvalid before any
                    // network or local check.
                    SendReply((uint)ReplyCode.LoginInvalid, null);
                    return;
                }

                // The server is tried only when local-only is off and CheckConnection reports a
                // network.
                if (LoginViewModel.LocalLoginOnly || !AppData.Network.CheckConnection())
                {
                    LocalLogin(LoginViewModel.Username, LoginViewModel.Password);
                }
                else
                {
                    RemoteLogin(LoginViewModel.Username, LoginViewModel.Password);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged as info and the cancel state is shown; both handlers
                // clear IsLoginRunning through DispatchAdapter.Invoke.
                DrabeTor.Info("Login Cancelled.");
                DispatchAdapter.Invoke(() =>
                {
                    LoginViewModel.ShowCancelLogin();
                    //update UI at login page
                    LoginViewModel.IsLoginRunning = false;
                });
            }
            catch (Exception ex)
            {
                // Other exceptions are only logged, with no reply code, before the running flag is
                // cleared.
                DrabeTor.Error("Exception wilst logging in", ex);
                DispatchAdapter.Invoke(() =>
                {
                    //update UI at login page
                    LoginViewModel.IsLoginRunning = false;
                });
            }
        }

        /// <summary>
        /// Remote Login. Handles the "All user full login" scenario when demo user is not valid.
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        public static void RemoteLogin(string username, string password)
        {
            bool bLoginOk = false;
            string url = "";
            // Starts as SUCCESS so the login below goes ahead whenever no address lookup is made.
            REPLY_CODES replyCodeLogin = REPLY_CODES.SUCCESS;

            // The address is the fixed branding URL when setting a URL is not offered; otherwise
            // it is a SnapMembership lookup by username when GetUseSubsServer is on, or else the
            // URL saved in Settings.
            if (!AppData.Branding.ShowSetURL)
            {
                url = AppData.Branding.ServerURL;
            }
            else
            {
                if (GetUseSubsServer())
                {
                    replyCodeLogin = GetURL(LoginViewModel.Username, out url);
                    // GetURL only returns SUCCESS, LOGINFAILED or CONNECTION_FAILURE, so these two
                    // branches cover every failed lookup, and both leave replyCodeLogin
                    // non-success, which skips the login attempt.
                    if (replyCodeLogin == REPLY_CODES.CONNECTION_FAILURE)
                    {
                        SendReply((uint)ReplyCode.ConnectionFailure, 0);
                    }
                    else if (replyCodeLogin == REPLY_CODES.LOGINFAILED)
                    {
                        SendReply((uint)ReplyCode.LoginFailureCheckUsername, 0);
                    }
                }
                else
                {
                    url = Settings.Instance.Url;
                }
            }

            if (replyCodeLogin == REPLY_CODES.SUCCESS)
            {
                // The credentials come from LoginViewModel; the password is kept both encrypted
                // with EncryptRSAPublic.EncryptString2048 and hashed with Hash.HashString, and
                // FromSubsServer records the GetUseSubsServer setting in force.
                User user = new User
                {
                    Id = Guid.NewGuid(),
                    Username = LoginViewModel.Username,
                    EncryptedPassword = EncryptRSAPublic.EncryptString2048(LoginViewModel.Password),
                    HashedPassword = Hash.HashString(LoginViewModel.Password),
                    Url = url,
                    FromSubsServer = GetUseSubsServer()
                };

                bool bAttemptReLogin;
                // There are at most two attempts, and the second runs only if the first found a
                // moved user at a new address. User is a reference type (LocalLogin assigns it
                // null), so the Url that AttemptRemoteLogin changed is the one the retry uses.
                bLoginOk = AttemptRemoteLogin(user, out replyCodeLogin, out bAttemptReLogin);
                if (bAttemptReLogin)
                    bLoginOk = AttemptRemoteLogin(user, out replyCodeLogin, out bAttemptReLogin);
                // LoginOK reflects the last attempt made.
                LoginViewModel.LoginOK = bLoginOk;

            }


            // Any failure, whether from the address lookup, the first attempt or the retry,
            // replaces LoggedInUser with an empty user with Guid.Empty and clears the password
            // box.
            if (replyCodeLogin != REPLY_CODES.SUCCESS)
            {
                UsersData.Instance.LoggedInUser = new User()
                {
                    Id = Guid.Empty,
                    Username = string.Empty,
                    HashedPassword = string.Empty,
                    EncryptedPassword = string.Empty,
                    Url = string.Empty,
                    FromSubsServer = null
                };
                DispatchAdapter.Invoke(() =>
                {
                    LoginViewModel.Password = string.Empty;
                });
                DrabeTor.Info("Failed Error:" + replyCodeLogin.ToString());
            }
        }

        /// <summary>
        /// Runs one ClientLogin, sends the reply for its result and returns true only on SUCCESS;
        /// bAttemptReLogin is set only for a moved user whose looked-up address differs from the
        /// cached one.
        /// </summary>
        private static bool AttemptRemoteLogin(User userToLogin, out REPLY_CODES ErrorCode, out bool bAttemptReLogin)
        {
            bool bResult = false;
            bAttemptReLogin = false;
            ErrorCode = ClientLogin(ref userToLogin);
            switch (ErrorCode)
            {
                case REPLY_CODES.SUCCESS:
                    // The record returned by AddOrUpdateUser becomes the logged-in user before
                    // SetupUserFolders runs.
                    UsersData.Instance.LoggedInUser = UsersData.Instance.AddOrUpdateUser(userToLogin);
                    FolderHelper.SetupUserFolders();
                    DrabeTor.Info("Success");
                    SendReply((uint)ReplyCode.LoginSuccess, 0);
                    bResult = true;
                    break;
                case REPLY_CODES.CONNECTION_FAILURE:
                    SendReply((uint)ReplyCode.ConnectionFailure, (uint)ErrorCode);
                    bResult = false;
                    break;
                case REPLY_CODES.LOGINFAILED:
                    SendReply((uint)ReplyCode.LoginFailed, (uint)ErrorCode);
                    bResult = false;
                    break;
                case REPLY_CODES.USER_MOVED:
                    // ErrorCode stays USER_MOVED, so the caller treats this attempt as failed
                    // whatever the URL lookup gives.
                    GetURL(userToLogin.Username, out string urlToLogin);
                    // A blank lookup result sends no reply and asks for no retry; an address equal
                    // to GetCachedUrl's sends LoginFailed and no retry.
                    if (!string.IsNullOrWhiteSpace(urlToLogin))
                    {
                        if (urlToLogin != GetCachedUrl(userToLogin.Username))
                        {
                            // The new address is saved to the stored user and used for the retry.
                            UsersData.Instance.SetUrl(userToLogin.Username, urlToLogin, true);
                            userToLogin.Url = urlToLogin;
                            bAttemptReLogin = true;
                        }
                        else if (urlToLogin == GetCachedUrl(userToLogin.Username))
                        {
                            SendReply((uint)ReplyCode.LoginFailed, (uint)ErrorCode);
                        }
                    }
                    bResult = false;
                    break;
                case REPLY_CODES.USER_DISABLED:
                // USER_DISABLED and every other code, UNKNOWNFAILURE included, are reported as
                // LoginFailureCheckUsername.
                default:
                    SendReply((uint)ReplyCode.LoginFailureCheckUsername, (uint)ErrorCode);
                    bResult = false;
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// Clients the login.
        /// </summary>
        /// <param name="userToLogin">The user to log in.</param>
        /// <returns></returns>
        private static REPLY_CODES ClientLogin(ref User userToLogin)
        {
            // The login runs in three gated steps: fill in a missing URL by lookup, create the
            // service client, then log in. bOk turns false at the first failed step, and
            // ReplyResult keeps that step's code.
            bool useSubsServer = GetUseSubsServer();

            bool bOk = true;
            // Stays LOGINFAILED if no step changes it.
            REPLY_CODES ReplyResult = REPLY_CODES.LOGINFAILED;
            SyncServiceClient cyveNexService = null;


            DrabeTor.Info("Start");
            // The lookup happens only in subs-server mode for a user with no URL yet; a user who
            // already has one, as on a retry after a move, keeps it.
            if (useSubsServer && string.IsNullOrWhiteSpace(userToLogin.Url))
            {
                ReplyResult = GetURL(userToLogin.Username, out string connectUrl);

                if (ReplyResult == REPLY_CODES.SUCCESS)
                {
                    // The found URL is written onto the user object, so the caller's user carries
                    // it afterwards.
                    userToLogin.Url = connectUrl;
                }
                else if (ReplyResult == REPLY_CODES.CONNECTION_FAILURE)
                {
                    SendReply((uint)ReplyCode.ConnectionFailure, 0);
                    bOk = false;
                }
                else
                {
                    SendReply((uint)ReplyCode.LoginFailureCheckUsername, 0);
                    bOk = false;
                }
            }

            if (bOk && !string.IsNullOrWhiteSpace(userToLogin.Url))
            {
                try
                {
                    cyveNexService = CyveNex.WebServices.WebServiceSSLHelper.CreateWebService(userToLogin.Url);
                    // A null client and a thrown exception both give CONNECTION_FAILURE and a
                    // ConnectionFailure reply.
                    if (cyveNexService == null)
                    {
                        DrabeTor.Info("Client is null");
                        SendReply((uint)ReplyCode.ConnectionFailure, 0);
                        ReplyResult = REPLY_CODES.CONNECTION_FAILURE;
                        bOk = false;
                    }
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Exception creating client for cyvenex service", ex);
                    SendReply((uint)ReplyCode.ConnectionFailure, 0);
                    ReplyResult = REPLY_CODES.CONNECTION_FAILURE;
                    bOk = false;
                }

            }

            if (bOk)
            {
                DrabeTor.Info("Client received. url is " + userToLogin.Url);
                try
                {
                    // ServerUserLogin catches exceptions from the service call itself, so this
                    // catch only sees what is thrown outside that, such as from its SendReply
                    // calls.
                    ReplyResult = ServerUserLogin(ref userToLogin, cyveNexService);
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Exception whilst calling service. Assuming Connection failure.", ex);
                    ReplyResult = REPLY_CODES.CONNECTION_FAILURE;
                    SendReply((uint)ReplyCode.ConnectionFailure, 0);
                }
            }
            return ReplyResult;
        }

        #region Local Login
        /// <summary>
        /// Handles the Local login scenario. (Handles the "local full login" scenario and the "local validation" ones (when a demo user login)). (Network errors must bot occur in this scenario)
        /// </summary>
        /// <param name="Username">Username</param>
        /// <param name="Password">Password</param>
        public static void LocalLogin(string Username, string Password)
        {
            // LoginInvalid is the result unless a branch below replaces it, and the final
            // SendReply sends loginRes whatever happens, even after an exception.
            uint loginRes = (uint)ReplyCode.LoginInvalid;
            try
            {
                // Both fields must be blank to reach this warning; Login already stops when either
                // one is.
                if (string.IsNullOrWhiteSpace(Username) && string.IsNullOrWhiteSpace(Password))
                {
                    DrabeTor.Warn("Failed - Invalid user/password data.");
                }
                else
                {
                    DrabeTor.Info("Login Username: " + Username);

                    // Offline with no stored users file gives ConnectionFailure, and a missing
                    // Settings file gives Connecting; the password is verified only when both
                    // checks pass.
                    if (!AppData.Network.CheckConnection() && !UsersData.Instance.FileExists())
                    {
                        loginRes = (uint)ReplyCode.ConnectionFailure;
                    }
                    else if (!Settings.Instance.FileExists())
                    {
                        loginRes = (uint)ReplyCode.Connecting;
                    }
                    else
                    {
                        // The previous logged-in user is cleared before verification, so a failed
                        // local login leaves none set.
                        UsersData.Instance.ClearLoggedInUser();

                        User user = null;
                        // VerifyLocalUser returning true with user still null is taken as the demo
                        // account; a non-null user is a stored account.
                        if (UsersData.Instance.VerifyLocalUser(Username, Password, ref user))
                        {
                            //Demo user password validated
                            if (user == null)
                            {
                                DrabeTor.Info("Login success. Demo");
                                // The demo login gets a User holding only the username, and
                                // LoginViewModel.LoginOK is left as it was.
                                UsersData.Instance.LoggedInUser = new User() { Username = Username };
                                loginRes = (uint)ReplyCode.LoginSuccessSetUpAccount;
                            }

                            //Stored user password (Local validated user)
                            else if (!user.FromSubsServer.HasValue || GetUseSubsServer() == user.FromSubsServer.Value )
                            {
                                DrabeTor.Info("Login success.");
                                loginRes = (uint)ReplyCode.LoginSuccessSetUpAccount;
                                LoginViewModel.LoginOK = true;
                                UsersData.Instance.LoggedInUser = user;
                            }
                            //Error Login Conditions
                            else
                            {
                                DrabeTor.Info("Login failed.");
                                SendReply((uint)ReplyCode.LoginInvalid, 0);
                            }
                        }
                        else
                        {
                            DrabeTor.Info("Login failed.");
                            SendReply((uint)ReplyCode.LoginInvalid, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; loginRes keeps whatever value it had reached, and
                // the reply below still goes out.
                DrabeTor.Error("Error in DoLogin", ex);
            }

            //Update UI
            SendReply(loginRes, 0);
        }
        #endregion
    }
}
