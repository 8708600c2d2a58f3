/*
 * Platform hooks that shared code calls for device facts, hiding the keyboard, network checks and
 * the app version, plus the DeviceType used to tell platforms apart.
 */
using Android.Net;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SymeMex.Platform
{
    #region Types
    public enum DeviceType
    {
        /// <summary>
        /// Unknown comes first, so a default DeviceType reads as Unknown until a platform reports
        /// its own type.
        /// </summary>
        Unknown,
        iOS,
        Android,
        WPF
    }
    #endregion

    #region Platform Specific Interfaces
    // _________________________________________________________________________
    // Start: IDevice
    public interface IDevice
    {
        DeviceType GetDeviceType();
        string GetDeviceName();
        string DataFolder();
        int GetOSVersionNumber();
        string GetOSVersionName();
        int GetDeviceWidth();
    }
    // End: IDevice
    // _________________________________________________________________________
    // Start: IKeyboardHelper
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
    // End: IKeyboardHelper
    // _________________________________________________________________________
    // Start: INetwork
    public interface INetwork
    {
        bool CheckConnection();
        /// <summary>
        /// The url overload lets a caller name the address to test; the plain overload takes no
        /// target.
        /// </summary>
        bool CheckConnection(string url);
        string GetIPAddress();
    }
    // End: INetwork
    // _________________________________________________________________________
    // Start: IAppVersion
    public interface IAppVersion
    {
        string GetVersion();
        /// <summary>
        /// The version comes back as text and the build as an int, so build numbers compare
        /// numerically.
        /// </summary>
        int GetBuild();
    }
    // End: IAppVersion
    // _________________________________________________________________________
    #endregion
}
