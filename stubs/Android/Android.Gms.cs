// Stand-in for the Google Play services location bindings (Android.Gms.*): the location settings check.
// The device's location is on unless the phone sets LocationServices.LocationEnabled = false; then the check
// answers ResolutionRequired and StartResolutionForResult turns it on, as the user accepting the system dialog,
// and reports Result.Ok to the activity's OnActivityResult.
using System.Threading.Tasks;

namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }

    public class Api : Java.Lang.Object { }

    public class Statuses : Java.Lang.Object
    {
        internal Statuses(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; }

        /// <summary>
        /// The result reaches OnActivityResult before this call returns, whereas in Android it
        /// comes later, after the dialog closes, and may be Canceled.
        /// </summary>
        public void StartResolutionForResult(Android.App.Activity activity, int requestCode)
        {
            Android.Gms.Location.LocationServices.LocationEnabled = true;
            activity.PerformActivityResult(requestCode, Android.App.Result.Ok, new Android.Content.Intent());
        }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        public void Connect() { }

        public class Builder : Java.Lang.Object
        {
            public Builder(Android.Content.Context context) { }

            public Builder AddApi(Api api) => this;

            public GoogleApiClient Build() => new GoogleApiClient();
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public static class LocationSettingsStatusCodes
    {
        public const int ResolutionRequired = CommonStatusCodes.ResolutionRequired;
    }

    public interface ISettingsApi { }

    internal sealed class SettingsApi : Java.Lang.Object, ISettingsApi { }

    public static class LocationServices
    {
        /// <summary>Whether the device's location setting is on (set by the phone).</summary>
        public static bool LocationEnabled { get; set; } = true;

        public static Api API { get; } = new Api();

        public static ISettingsApi SettingsApi { get; } = new SettingsApi();
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityBalancedPowerAccuracy = 102;

        public static LocationRequest Create() => new LocationRequest();

        public LocationRequest SetPriority(int priority) => this;

        public LocationRequest SetInterval(long millis) => this;

        public LocationRequest SetFastestInterval(long millis) => this;
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder AddLocationRequest(LocationRequest request) => this;

            public Builder SetAlwaysShow(bool show) => this;

            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationSettingsResult : Java.Lang.Object
    {
        internal LocationSettingsResult(Statuses status) { Status = status; }

        public Statuses Status { get; }
    }

    public static class ISettingsApiExtensions
    {
        /// <summary>
        /// The client and request are ignored in this stub: the answer rests only on
        /// LocationEnabled, so a client that was never connected still gets a result.
        /// </summary>
        public static Task<LocationSettingsResult> CheckLocationSettingsAsync(ISettingsApi api, GoogleApiClient client, LocationSettingsRequest request)
        {
            int code = LocationServices.LocationEnabled ? CommonStatusCodes.Success : LocationSettingsStatusCodes.ResolutionRequired;
            return Task.FromResult(new LocationSettingsResult(new Statuses(code)));
        }
    }
}
