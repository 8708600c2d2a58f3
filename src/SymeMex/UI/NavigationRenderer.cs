/*
 * Replaces the Android navigation page renderer so that the toolbar's navigation button either
 * opens the side drawer or goes back. When the renderer is attached, and after each layout change,
 * it hooks a MenuClickListener onto the toolbar. For a page inside a MasterDetailPage it searches
 * its own child views for the toolbar and passes the drawer layout along. Otherwise it reads the
 * base renderer's private toolbar by reflection. Disposal removes the listener. Three
 * event-argument types carry a selection id, a script with a touched flag, and an auto-record
 * flag.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using Android.Content;
using Android.Runtime;
using Android.Webkit;

using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using SymeMex;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;

using Android.Views.Animations;
using Animation = Android.Views.Animations.Animation;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(SymeMex.UI.SOINavigationRenderer))]
namespace SymeMex.UI
    {
    public class SOINavigationRenderer : NavigationPageRenderer
        {
        protected Toolbar _toolbar;
        protected bool _disposed;

        /// <summary>
        /// Looked up once for all instances. This depends on NavigationPageRenderer keeping a
        /// private instance field named _toolbar, because GetField returns null otherwise.
        /// </summary>
        private static FieldInfo _toolbarFieldInfo;

        static SOINavigationRenderer()
            {
            _toolbarFieldInfo = typeof(NavigationPageRenderer).GetField("_toolbar", BindingFlags.NonPublic | BindingFlags.Instance);                                        
            }

        protected override void OnAttachedToWindow()
            {
            base.OnAttachedToWindow();
            SetUpToolbarListener();
            }

        protected void SetUpToolbarListener()
            {
            // Walks up the parent chain to the nearest MasterDetailPage, which decides whether the
            // button can open a drawer.
            var p = Element.Parent;
            MasterDetailPage masterDetailPage = null;
            while (p != null)
                {
                if (p is MasterDetailPage)
                    {
                    masterDetailPage = p as MasterDetailPage;
                    break;
                    }
                p = p.Parent;
                }

            if (masterDetailPage == null)
                {
                // Without a drawer, the listener only handles back navigation.
                _toolbar = (Toolbar)(_toolbarFieldInfo.GetValue(this));
                _toolbar.SetNavigationOnClickListener(new MenuClickListener(Element));
                return;
                }

            var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer(masterDetailPage) as MasterDetailPageRenderer;
            if (renderer == null)
                {
                return;
                }
            // The cast gives null if the renderer is not a DrawerLayout. The listener then falls
            // back to back navigation, as on the reflection path.
            var layout = renderer as DrawerLayout;
            _toolbar = null;

            // Only direct children are searched and the first Toolbar wins. If none is found, no
            // listener is set.
            for (var i = 0; i < ChildCount; i++)
                {
                var child = GetChildAt(i);
                _toolbar = child as Toolbar;
                if (_toolbar != null)
                    break;
                }
            _toolbar?.SetNavigationOnClickListener(new MenuClickListener(Element, layout));
            }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
            base.OnLayout(changed, l, t, r, b);
            // A changed layout can bring a new toolbar, so the old one loses its listener before a
            // fresh search attaches it again.
            if (changed)
                {
                RemoveToolbarInstance();
                SetUpToolbarListener();
                }
            }

        protected override void Dispose(bool disposing)
            {
            if (disposing)
                {
                // The flag keeps repeated disposal from touching the toolbar more than once.
                if (!_disposed)
                    {
                    _disposed = true;
                    RemoveToolbarInstance();
                    }
                }
            base.Dispose(disposing);
            }

        private void RemoveToolbarInstance()
            {
            if (_toolbar != null)
                {
                _toolbar.SetNavigationOnClickListener(null);
                _toolbar = null;
                }
            }
        }

    public class MenuClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
        private readonly NavigationPage _navigationPage;
        /// <summary>
        /// Null when no drawer was found, in which case OnClick never opens a drawer.
        /// </summary>
        private DrawerLayout _layout;
        public MenuClickListener(NavigationPage navigationPage, DrawerLayout layout)
            {
            _navigationPage = navigationPage;
            _layout = layout;
            }

        public MenuClickListener(NavigationPage navigationPage)
            {
            _navigationPage = navigationPage;
            _layout = null;
            }

        public void OnClick(Android.Views.View v)
            {
            Base basePage = _navigationPage.CurrentPage as Base;

            // With a drawer and a stack of one page, a tap opens the left drawer. With two pages,
            // the same tap goes back instead.
            if (_layout != null && _navigationPage.Navigation.NavigationStack.Count <= 1)
                {
                _layout.OpenDrawer((int)GravityFlags.Left);
                }

            // This step runs only when the drawer did not open. Pages that are not of type Base
            // get no back action.
            else if (basePage != null)
                {
                // A page handles back itself only when it both enables the override and supplies
                // an action. Otherwise the top page is popped without awaiting.
                if (basePage.EnableBackButtonOverride && basePage.CustomBackButtonAction != null)
                    {
                    basePage.CustomBackButtonAction?.Invoke();
                    }
                else
                    {
                    _navigationPage?.PopAsync();
                    }
                }
            }

        }

    public class HandleClickEventArgs : System.EventArgs
        {
        /// <summary>
        /// Internal constructors and private setters mean these arguments are built only within
        /// this assembly and are not changed afterwards.
        /// </summary>
        internal HandleClickEventArgs(string selectionId)
            {
            SelectionId = selectionId;
            }

        public string SelectionId { get; private set; }
        };

    public class RunJavascriptEventArgs : System.EventArgs
        {
        internal RunJavascriptEventArgs(string script, bool touched)
            {
            Script = script;
            Touched = touched;
            }

        public string Script { get; private set; }
        public bool Touched { get; private set; }
        }

    public class SetupRecorderEventArgs : System.EventArgs
        {
        internal SetupRecorderEventArgs(bool autorecord)
            {
            AutoRecord = autorecord;
            }

        public bool AutoRecord { get; private set; }
        };
    }
