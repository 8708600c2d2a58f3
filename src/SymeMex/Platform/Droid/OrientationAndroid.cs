/*
 * Locks the front activity to landscape or portrait, or lifts the lock with Unspecified so the
 * system chooses again; with no current activity, the request is dropped.
 */
using Android.Content.PM;
using Plugin.CurrentActivity;

namespace SymeMex.Platform.Droid
{
    /// <summary>
    /// Forces the orientation of the current activity.
    /// </summary>
    public class OrientationAndroid : IOrientationService
    {
        public void Landscape()
        {
            SetOrientation(ScreenOrientation.Landscape);
        }

        public void Portrait()
        {
            SetOrientation(ScreenOrientation.Portrait);
        }

        public void Clear()
        {
            SetOrientation(ScreenOrientation.Unspecified);
        }

        private void SetOrientation(ScreenOrientation orientation)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity != null)
            {
                activity.RequestedOrientation = orientation;
            }
        }
    }
}
