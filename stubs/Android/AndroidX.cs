// Stand-in for the AndroidX bindings: the AppCompat activity, toolbar and the drawer layout.
using System;
using Android.Content;
using Android.Util;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>The toolbar; the phone presses its navigation button with PerformNavigationClick.</summary>
    public class Toolbar : Android.Views.ViewGroup
    {
        private Android.Views.View.IOnClickListener navigationListener;

        public Toolbar(Context context) : base(context) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }

        public void SetNavigationOnClickListener(Android.Views.View.IOnClickListener listener) => navigationListener = listener;

        public bool PerformNavigationClick()
        {
            navigationListener?.OnClick(this);
            return navigationListener != null;
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>The side drawer layout; keeps whether the drawer is open.</summary>
    public class DrawerLayout : Android.Views.ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsDrawerOpen { get; private set; }

        public void OpenDrawer(int gravity) => IsDrawerOpen = true;
    }
}
