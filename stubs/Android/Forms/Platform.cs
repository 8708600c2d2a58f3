// Stand-in for Xamarin.Forms.Platform.Android's Platform and FormsAppCompatActivity (no Android here): the activity
// loads the Xamarin.Forms application and drives its start/sleep/resume; the platform shows its pages. Each time
// the UI thread runs out of work it sends Appearing/Disappearing to the pages that came on/went off screen, lays the
// top page out on a 360 x 640 screen, and creates the renderers that [assembly: ExportRenderer] registers for the
// elements on screen (disposing those of pages gone). Alerts and action sheets (sent through MessagingCenter as on
// a real platform) wait in Dialogs until the phone answers them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Application application;
        private bool started;
        private bool paused;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform.Attach(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        /// <summary>The top page handles back (a navigation page pops, a modal page closes); otherwise the app is left.</summary>
        public override void OnBackPressed()
        {
            if (!Platform.SendBackPressed())
            {
                base.OnBackPressed();
                Finish();
            }
        }
    }

    public static class Platform
    {
        private static readonly Dictionary<Type, Type> rendererTypes = new Dictionary<Type, Type>();
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        private static readonly List<VisualElement> rendered = new List<VisualElement>();
        private static readonly List<object> dialogs = new List<object>();
        private static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public);
        private static List<Page> shownPages = new List<Page>();
        private static Context context;
        private static Application application;

        /// <summary>The alerts (AlertArguments) and action sheets (ActionSheetArguments) on screen, the top one last.</summary>
        public static IReadOnlyList<object> Dialogs
        {
            get { lock (dialogs) { return dialogs.ToArray(); } }
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return element != null && renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        internal static void RegisterRenderers(Assembly assembly)
        {
            foreach (var export in assembly.GetCustomAttributes<ExportRendererAttribute>())
            {
                rendererTypes[export.ElementType] = export.RendererType;
            }
        }

        internal static void Attach(Context activity, Application app)
        {
            context = activity;
            // A later app (the phone started again in one process) takes over the alerts of the earlier one;
            // the earlier one's dialogs and popups go with it.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(application ?? new object(), Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(application ?? new object(), Page.ActionSheetSignalName);
            lock (dialogs)
            {
                dialogs.Clear();
            }
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
            shownPages = new List<Page>();
            application = app;
            UiThread.Idle -= Refresh;
            UiThread.Idle += Refresh;
            MessagingCenter.Subscribe<Page, AlertArguments>(app, Page.AlertSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(app, Page.ActionSheetSignalName, (page, args) => AddDialog(args));
        }

        private static void AddDialog(object args)
        {
            lock (dialogs)
            {
                dialogs.Add(args);
            }
        }

        /// <summary>Presses the button of the top alert or action sheet; null (back) cancels it. False when it has no such button.</summary>
        public static bool AnswerDialog(string button)
        {
            object top = Dialogs.LastOrDefault();
            if (top is AlertArguments alert)
            {
                if (button != null && button != alert.Accept && button != alert.Cancel)
                {
                    return false;
                }
                RemoveDialog(top);
                alert.SetResult(button != null && button == alert.Accept);
                return true;
            }
            if (top is ActionSheetArguments sheet)
            {
                if (button != null && button != sheet.Cancel && button != sheet.Destruction && !(sheet.Buttons?.Contains(button) ?? false))
                {
                    return false;
                }
                RemoveDialog(top);
                sheet.SetResult(button ?? sheet.Cancel);
                return true;
            }
            return false;
        }

        private static void RemoveDialog(object args)
        {
            lock (dialogs)
            {
                dialogs.Remove(args);
            }
        }

        /// <summary>The page on top: the last modal page, else the application's main page.</summary>
        public static Page TopPage
        {
            get
            {
                var main = application?.MainPage;
                var modal = main?.Navigation.ModalStack.LastOrDefault();
                return modal ?? main;
            }
        }

        /// <summary>The elements shown inside an element: a navigation/tabbed page's current page, a master-detail
        /// page's detail (and master while presented), a page's or layout's visible children. List rows are not
        /// included (they are the list's templated items).</summary>
        public static IEnumerable<Element> VisibleChildren(Element element)
        {
            switch (element)
            {
                case NavigationPage navigation:
                    return new Element[] { navigation.CurrentPage }.Where(p => p != null);
                case MasterDetailPage masterDetail:
                    return (masterDetail.IsPresented ? new Element[] { masterDetail.Master, masterDetail.Detail } : new Element[] { masterDetail.Detail }).Where(p => p != null);
                case MultiPage<Page> multi:
                    return new Element[] { multi.CurrentPage }.Where(p => p != null);
                case ListView _:
                    return Enumerable.Empty<Element>();
                default:
                    return ((IElementController)element).LogicalChildren.Where(c => !(c is VisualElement v) || v.IsVisible);
            }
        }

        internal static bool SendBackPressed()
        {
            var top = TopPage;
            return top != null && top.SendBackButtonPressed();
        }

        /// <summary>The element and all it shows, depth first.</summary>
        public static IEnumerable<Element> Tree(Element element)
        {
            yield return element;
            foreach (var child in VisibleChildren(element))
            {
                foreach (var e in Tree(child))
                {
                    yield return e;
                }
            }
        }

        /// <summary>Runs when the UI thread has no more work: pages on/off screen, layout, renderers.</summary>
        private static void Refresh()
        {
            var top = TopPage;
            var pages = new List<Page>();
            for (Page page = top; page != null; page = VisibleChildren(page).OfType<Page>().LastOrDefault())
            {
                pages.Add(page);
            }
            foreach (var gone in shownPages.Where(p => !pages.Contains(p)).Reverse().ToList())
            {
                gone.SendDisappearing();
            }
            var before = shownPages;
            shownPages = pages;
            foreach (var come in pages.Where(p => !before.Contains(p)))
            {
                come.SendAppearing();
            }
            foreach (var page in pages.Where(p => p.Bounds.Size != new Size(360, 640)))
            {
                page.Layout(new Rectangle(0, 0, 360, 640));
            }

            var onScreen = new List<Element>();
            if (top != null)
            {
                onScreen.AddRange(Tree(top));
            }
            foreach (var popup in Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack)
            {
                onScreen.AddRange(Tree(popup));
            }
            foreach (var element in onScreen.OfType<VisualElement>())
            {
                // As a real platform does once an element is rendered: a page then shows its pending alerts.
                IsPlatformEnabled.SetValue(element, true);
                if (!renderers.TryGetValue(element, out _) && RendererTypeFor(element.GetType()) is Type type)
                {
                    CreateRenderer(element, type);
                }
            }
            foreach (var element in rendered.Where(e => !IsAttached(e)).ToList())
            {
                if (renderers.TryGetValue(element, out var renderer))
                {
                    renderer.View.DispatchDetachedFromWindow();
                    renderer.View.Dispose();
                    renderers.Remove(element);
                }
                rendered.Remove(element);
            }
        }

        private static Type RendererTypeFor(Type elementType)
        {
            for (var t = elementType; t != null; t = t.BaseType)
            {
                if (rendererTypes.TryGetValue(t, out var renderer))
                {
                    return renderer;
                }
            }
            return null;
        }

        private static void CreateRenderer(VisualElement element, Type type)
        {
            var withContext = type.GetConstructor(new[] { typeof(Context) });
            var renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { context }) : Activator.CreateInstance(type, true));
            renderers.Add(element, renderer);
            rendered.Add(element);
            renderer.SetElement(element);
            renderer.View.DispatchAttachedToWindow();
            renderer.View.Layout(0, 0, Math.Max(1, (int)element.Width), Math.Max(1, (int)element.Height));
        }

        private static bool IsAttached(Element element)
        {
            var e = element;
            while (e.Parent != null)
            {
                e = e.Parent;
            }
            return e == application;
        }
    }
}
