/*
 * Reads the battery charge, charging state, power source and power-saving mode by asking the
 * Android battery and power services again on every property read, so nothing is cached between
 * calls.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace SymeMex.Platform.Droid
{
    /// <summary>
    /// Battery state from the battery and power services.
    /// </summary>
    public class Battery : IBattery
    {
        private BatteryManager BatteryManager
        {
            get { return (BatteryManager)Application.Context.GetSystemService(Context.BatteryService); }
        }

        public int RemainingChargePercent
        {
            get { return BatteryManager.GetIntProperty((int)BatteryProperty.Capacity); }
        }

        public BatteryStatus Status
        {
            get
            {
                // A charge of 100 percent reports Full even while still plugged in and charging,
                // so Charging only appears below 100.
                if (RemainingChargePercent >= 100)
                {
                    return BatteryStatus.Full;
                }
                return BatteryManager.IsCharging ? BatteryStatus.Charging : BatteryStatus.Discharging;
            }
        }

        public PowerSource PowerSource
        {
            // Only IsCharging is checked, so any charging counts as Ac and no other source is told
            // apart.
            get { return BatteryManager.IsCharging ? PowerSource.Ac : PowerSource.Battery; }
        }

        public bool IsPowerSaving
        {
            get { return ((PowerManager)Application.Context.GetSystemService(Context.PowerService)).IsPowerSaveMode; }
        }
    }
}
