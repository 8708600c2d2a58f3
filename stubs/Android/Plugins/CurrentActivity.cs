// Stand-in for the Plugin.CurrentActivity package (not served by NuGet): holds the activity given to Init.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Android.Content.Context AppContext { get; }

        void Init(Activity activity, Bundle bundle);

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    internal sealed class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public Android.Content.Context AppContext => Application.Context;

        public void Init(Activity activity, Bundle bundle) => Activity = activity;

        /// <summary>
        /// Does nothing in this stub; the real plugin registers lifecycle callbacks here to track
        /// the current activity.
        /// </summary>
        public void Init(Application application) { }
    }
}
