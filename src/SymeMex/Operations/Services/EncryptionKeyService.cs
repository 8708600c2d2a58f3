/*
 * Fetches the logged-in user's certificate serial and public key from the sync service and saves
 * them with the stored user data. CheckEncryptionKey is the entry point. It sets a progress label,
 * then DownloadEncryptionKey builds a service client for GetCurrentUserUrl and calls
 * GetEncryptionKey, which wraps the service request in GetUserEncryptionKey. Outcomes reach the
 * rest of the app as SendReply codes and as sync error events raised through
 * DispatchAdapter.Invoke. Cancellation travels up as OperationCanceledException to
 * CheckEncryptionKey, which reports it as cancelled rather than as an error.
 */
using System;
using System.Net;
using System.ServiceModel;
using SymeMex;
using SymeMex.Localisation;
using CyveNex;
using SolvaTix;
using SymeMex.Droid;

namespace SymeMex.Operations.Services
{
    /// <summary>
    /// Class EncryptionKeyService.
    /// </summary>
    public class EncryptionKeyService : BaseService
    {
        /// <summary>
        /// Gets the user encryption key.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="Serial">The serial.</param>
        /// <param name="PublicKey">The public key.</param>
        /// <returns><c>true</c> if the key was retrieved, <c>false</c> otherwise.</returns>
        public static bool GetUserEncryptionKey(SyncServiceClient client, out string Serial, out string PublicKey)
        {
            // The outs start empty, so if the service call throws before setting them the caller
            // gets empty strings along with false.
            Serial = String.Empty;
            PublicKey = String.Empty;
            bool retval = false;
            try
            {
                int iReply = client.IntGetEncryptionKey(Currentuser.UserName, Currentuser.EncryptedPassword, out Serial, out PublicKey);
                // Only a reply of 0 counts as success; any other number returns false.
                retval = (iReply == 0);
            }
            catch (Exception ex) when (!(ex is EndpointNotFoundException || ex is WebException))
            {
                // The filter lets EndpointNotFoundException and WebException pass out to the
                // caller, so GetEncryptionKey can handle a lost connection; every other exception
                // is logged here and gives false.
                DrabeTor.Error("Exception getting Encryption Key from Service", ex);
            }
            return retval;
        }

        /// <summary>
        /// Checks the encryption key.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        internal static void CheckEncryptionKey(System.Threading.CancellationToken token)
        {
            // Only a token that is already cancelled on entry is checked here; the later check in
            // GetEncryptionKey reads SyncModel.TokenSource.Token instead.
            if (token.IsCancellationRequested) return;

            try
            {
                DispatchAdapter.Invoke(() => { SyncModel.SyncLabelText = Resources.SyncLabelEncryptionKey; });
                DownloadEncryptionKey();
            }
            catch (OperationCanceledException)
            {
                // Reached when GetEncryptionKey's cancellation check throws and
                // DownloadEncryptionKey rethrows it; the cancel is logged as info and no error
                // event is raised.
                SyncModel.SyncLabelText = Resources.SyncLabelCancelled;
                DrabeTor.Info("Encryption Key Retrieval Cancelled.");
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception whilst getting encryption key", ex);
                DispatchAdapter.Invoke(() => { SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelEncryptionKeyError); });
            }
        }

        /// <summary>
        /// Downloads the encryption key.
        /// </summary>
        private static void DownloadEncryptionKey()
        {
            try
            {
                DrabeTor.Info("Start");
                SyncServiceClient client = null;
                try
                {
                    // A throw while creating the client is treated the same as a null client, as
                    // no connection.
                    client = CyveNex.WebServices.WebServiceSSLHelper.CreateWebService(GetCurrentUserUrl());
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Exception setting the client", ex);
                    client = null;
                }

                if (client == null)
                {
                    DrabeTor.Info("Client null. No Connection.");
                    // Reports EncryptionKeyFailed and the no-connection event, then stops without
                    // touching stored key data.
                    SendReply((uint)ReplyCode.EncryptionKeyFailed, 0);
                    DispatchAdapter.Invoke(() => { SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelNoConnection); });
                    return;
                }
                DrabeTor.Info("Client is not null, Connection established.");

                string serial = string.Empty;
                string publicKey = string.Empty;

                // False comes from a blank stored encrypted password, a null client, a non-zero
                // service reply or a connection exception, and each of these lands in the else
                // branch, including cases GetEncryptionKey has already reported.
                if (GetEncryptionKey(client, out serial, out publicKey))
                {
                    DrabeTor.Info("Saving Encryption Key with serial " + serial);
                    // The serial and key go onto the in-memory user and into SetEncryption for
                    // that user's username and URL; the complete reply is sent only after SaveData
                    // has run.
                    UsersData.Instance.LoggedInUser.CertificateSerial = serial;
                    UsersData.Instance.LoggedInUser.CertificatePublicKey = publicKey;
                    UsersData.Instance.SetEncryption(UsersData.Instance.LoggedInUser.Username, UsersData.Instance.LoggedInUser.Url, serial, publicKey);
                    UsersData.Instance.SaveData();
                    DrabeTor.Info("Success");
                    SendReply((uint)ReplyCode.EncryptionKeyComplete, 0);
                }
                else
                {
                    DrabeTor.Info("Download Failure");
                    DispatchAdapter.Invoke(() => { SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelDownloadKeyFailed); });
                }
            }
            catch (OperationCanceledException)
            {
                // Without this clause the general catch below would take the cancel and report an
                // encryption-key error, instead of CheckEncryptionKey showing it as cancelled.
                throw; //must rethrow exception
            }
            catch (Exception ex)
            {
                DrabeTor.Error("DownloadEncryptionKey: General Exception", ex);
                SendReply((uint)ReplyCode.DownloadEncryptionKeyFailed, 0);
                DispatchAdapter.Invoke(() => { SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelEncryptionKeyError); });
            }
        }

        /// <summary>
        /// Gets the encryption key.
        /// </summary>
        /// <returns><c>true</c> if the key was retrieved, <c>false</c> otherwise.</returns>
        private static bool GetEncryptionKey(SyncServiceClient client, out string Serial, out string PublicKey)
        {
            Serial = String.Empty;
            PublicKey = String.Empty;

            // With no encrypted password to send, this returns false with no reply;
            // DownloadEncryptionKey then raises the download-failed event.
            if (String.IsNullOrWhiteSpace(UsersData.Instance.LoggedInUser.EncryptedPassword)) return false;

            if (client == null)
            {
                DrabeTor.Warn("Client null");
                SendReply((uint)ReplyCode.EncryptionKeyFailed, 0);
                DispatchAdapter.Invoke(() => { SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelNoConnection); });
                return false;
            }
            DrabeTor.Info("Client not null");



            // This throws outside the try below, so a cancel goes straight up to
            // CheckEncryptionKey before any request is sent.
            SyncModel.TokenSource.Token.ThrowIfCancellationRequested();


            bool BResult = false;
            DrabeTor.Info("Getting key");
            try
            {
                // GetUserEncryptionKey lets only connection failures out to this catch; it returns
                // false for the others.
                BResult = GetUserEncryptionKey(client, out Serial, out PublicKey);
            }
            catch (Exception ex)
            {
                // Only connection failures get the no-connection reply and event; every exception
                // is logged and gives false.
                if (ex is EndpointNotFoundException || ex is WebException)
                {
                    SendReply((uint)ReplyCode.EncryptionKeyFailed, 0);
                    DispatchAdapter.Invoke(() => { SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelNoConnection); });
                }

                DrabeTor.Error("Exception getting Encryption Key from Service", ex);
                return false;
            }
            return BResult;
        }
    }
}
