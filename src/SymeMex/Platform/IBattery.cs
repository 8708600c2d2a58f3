/*
 * A battery snapshot: charge percentage, charging state, power source and a power-saving flag.
 */
namespace SymeMex.Platform
{
    public interface IBattery
    {
        int RemainingChargePercent { get; }

        BatteryStatus Status { get; }

        PowerSource PowerSource { get; }

        bool IsPowerSaving { get; }
    }

    public enum PowerSource
    {
        /// <summary>
        /// Battery is pinned to zero, so an unset PowerSource reads as Battery.
        /// </summary>
        Battery = 0,
        Ac,
        Usb,
        Wireless,
        Other,
    }

    public enum BatteryStatus
    {
        Charging = 0,
        Discharging,
        Full,
        NotCharging,
        Unknown
    }
}
