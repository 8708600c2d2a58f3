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
    /// <summary>The toolbar; the phone has no navigation button to press, so its listener is not kept.</summary>
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }

        public void SetNavigationOnClickListener(Android.Views.View.IOnClickListener listener) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>The side drawer layout; the phone shows no drawer.</summary>
    public class DrawerLayout : Android.Views.ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void OpenDrawer(int gravity) { }
    }
}
