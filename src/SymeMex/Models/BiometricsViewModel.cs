/*
 * Static flags that decide whether biometric login can be offered. The availability properties
 * return false as shown, and the others short-circuit on BiometricsAvailable, so BiometricsEnabled
 * and CanLogIn are false here.
 */
using System;
using SymeMex.Localisation;

namespace SymeMex.Models
{
    public class BiometricsViewModel : BaseViewModel
    {
        public static bool BiometricsAvailable
        {
            get { return false; }
        }

        public static bool IsFaceID
        {
            get { return false; }
        }
        public static bool IsFingerprintID
        {
            get { return false; }
        }

        //can get biometric data for login
        public static bool BiometricsEnabled
        {
            get
            {
                // All three must hold: biometrics available, the setting switched on, and a stored
                // user id other than the empty Guid.
                return BiometricsAvailable
                    && Settings.Instance.EnableBiometrics
                    && Settings.Instance.BiometricsUser != Guid.Empty;
            }
        }

        //has data encrypted and can login to app without opening binary file again
        public static bool CanLogIn
        {
            get
            {
                // Only the user whose id was stored when biometrics were enabled can log in this
                // way.
                return BiometricsEnabled && Settings.Instance.BiometricsUser == CyveNex.UsersData.Instance.LoggedInUser.Id;
            }
        }
    }
}
