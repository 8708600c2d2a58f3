/*
 * Asks the user for runtime permissions through the Plugin.Permissions API and reports whether
 * each one ended up granted. Every public check goes through one private helper. That helper reads
 * the current status, requests the permission only when it is not already granted, and points the
 * user to device settings after a refusal. A nested helper repeats an asynchronous true/false
 * operation with a fixed pause between attempts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace SymeMex
{
    /// <summary>
    /// Check for permissions considering SDK 23 or below.
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// Errors are logged and swallowed, and the method then returns false, because by that
        /// point status has not been set to Granted.
        /// </summary>
        private static async Task<bool> HasPermission(Plugin.Permissions.Abstractions.Permission permission)
        {
            PermissionStatus status = PermissionStatus.Unknown;
            try
            {
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (status == PermissionStatus.Granted)
                {
                    return true;
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission } );
                //Best practice to always check that the key exists
                if (!results.TryGetValue(permission, out status))
                    status = PermissionStatus.Unknown;

                // Unknown is excluded, so an unclear answer just returns false. Every other
                // non-granted status shows the prompt, whose callback opens this app's settings
                // page.
                if (status != PermissionStatus.Granted && status != PermissionStatus.Unknown)
                {
                    await SymeMex.UI.MessageBox.ShowMessageOKCancelAsync("Please enable " + permission.ToString() + " in device settings.", () => { CrossPermissions.Current.OpenAppSettings(); });
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception getting " + permission.ToString() + " permission", ex);
            }

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Do we have permission to read / write to file system
        /// </summary>
        public static async Task<bool> HasFilePermission()
        {
            return await HasPermission(Plugin.Permissions.Abstractions.Permission.Storage);
        }

        /// <summary>
        /// Do we have permission to access location
        /// </summary>
        public static async Task<bool> HasLocationPermission()
        {
            return await HasPermission(Plugin.Permissions.Abstractions.Permission.Location);
        }

        /// <summary>
        /// Do we have permission to use camera
        /// </summary>
        public static async Task<bool> HasCameraPermission()
        {
            return await HasPermission(Plugin.Permissions.Abstractions.Permission.Camera);
        }

        /// <summary>
        /// Do we have permission to use the microphone
        /// </summary>
        public static async Task<bool> HasMicrophonePermission()
        {
            return await HasPermission(Plugin.Permissions.Abstractions.Permission.Microphone);
        }

        /// <summary>
        /// Helper
        /// </summary>
        public static class RetryHelpers
        {
            /// <summary>
            /// Calls action up to retryCount times, waiting interval milliseconds after each false
            /// result or exception, and returns true on the first success. With retryCount 3 and
            /// interval 500, an action that keeps returning false runs three times with about 1.5 s
            /// of waiting in total, then returns false. A retryCount of 0 returns false without
            /// calling action. Task.Delay(...).Wait() holds the calling thread during each pause.
            /// </summary>
            public static async Task<bool> Retry(Func<Task<bool>> action, int interval, int retryCount = 3)
            {
                var result = false;
                var exceptions = new List<Exception>();
                var retryInterval = TimeSpan.FromMilliseconds(interval);

                for (int retry = 0; retry < retryCount; retry++)
                {
                    try
                    {
                        result = await action();

                        if (!result)
                        {
                            Task.Delay(retryInterval).Wait();
                            continue;
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Keeps only exceptions with distinct messages, so repeated identical
                        // failures are reported once.
                        if (exceptions.All(x => x.Message != ex.Message))
                            exceptions.Add(ex);

                        Task.Delay(retryInterval).Wait();
                    }
                }

                //At this point WE HAVE AN ISSUE
                if (!result && !exceptions.Any())
                    return false;

                // Reached only when at least one attempt threw. A single distinct exception is
                // rethrown as is, and several are wrapped in an AggregateException.
                if (exceptions.Count() == 1)
                    throw exceptions[0];

                if (exceptions.Count() > 1)
                    throw new AggregateException(exceptions);

                return result;
            }
        }
    }
}
