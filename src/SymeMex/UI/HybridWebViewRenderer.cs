/*
 * Android renderer for HybridWebView. It creates a MyWebView with its own web and chrome clients,
 * adds the jsBridge and Media JavaScript interfaces, and points the element's
 * RunJavaScriptRequested, LoadHtmlRequested and ReloadRequested delegates at its own handlers.
 * Calls made on the Forms element therefore end as EvaluateJavascript, LoadDataWithBaseURL or
 * Reload on the native view. When the element changes, the bridge is removed, the old element is
 * cleaned up and unbound, and the new element is bound.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Java.Lang.Annotation;
using Java.Util;
using Plugin.CurrentActivity;
using SymeMex.Platform.Controls.Droid;
using SolvaTix;
using SymeMex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;


[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace SymeMex.UI
{
    public partial class HybridWebViewRenderer : ViewRenderer<HybridWebView, MyWebView>
    {

        void RunJavascriptEvent(object sender, RunJavascriptEventArgs runArgs)
        {
            RunJavascript(runArgs.Script, runArgs.Touched);
        }

        void RunJavascript(string script, bool bTouched)
        {
            if (Control != null)
            {
                // The script's result is discarded because the callback is null; afterwards the
                // touched flag from the request is passed to ResetStartTimeAndTouched.
                Control.EvaluateJavascript(script, null);

                Control.ResetStartTimeAndTouched(bTouched);
            }
            else
            {
                DrabeTor.Info("Control is null: could not run javascript:" + script);
            }
        }

        void LoadUrl(System.Uri uri)
        {
            // Does nothing without a URI or before the native view exists.
            if (uri != null && Control != null)
            {
                Control.LoadUrl(uri.AbsoluteUri);
            }
        }


        void LoadHtml(string html, string baseUrl)
        {
            DrabeTor.Info("entered LoadHtml");
            if (Control != null)
            {
                DrabeTor.Info("LoadHtml - Contol exists. html length is" + html.Length + " and baseurl = " + baseUrl);
                // set a local baseUrl so all the css, js and media get served from the local file.
                baseUrl = baseUrl ?? System.Uri.EscapeUriString("file://" + SolvaTix.Utils.Locator.Survey.Surveyfoldername + "/");

                // A trailing slash makes relative links resolve inside the folder: with a base of
                // .../content, style.css would resolve to .../style.css instead of
                // .../content/style.css.
                if (!baseUrl.EndsWith("/"))
                    baseUrl += "/";
                // Loaded as text/html in UTF-8 with no history URL.
                Control.LoadDataWithBaseURL(baseUrl, html, "text/html", "UTF-8", null);
            }
        }

        private void LoadHtmlEvent(object sender, HybridWebView.LoadHtmlEventArgs contentArgs)
        {
            DrabeTor.Info("entered LoadHtmlEvent");
            
            LoadHtml(contentArgs.Html, contentArgs.BaseUri);
        }
        private void ReloadEvent(object sender, System.EventArgs args)
        {
            DrabeTor.Info("entered ReloadEvent");
            
            Control.Reload();
        }
        
        private void Bind()
        {
            if (Element != null)
            {
                if (Element.Uri != null)
                {
                    LoadUrl(Element.Uri);
                }
                // Assignment, not +=, so each Bind replaces whatever handler the element held.
                Element.RunJavaScriptRequested = RunJavascriptEvent;

                Element.LoadHtmlRequested = LoadHtmlEvent;

                Element.ReloadRequested = ReloadEvent;
                DrabeTor.Info("Bound LoadHtmlEvent");
            }
        }

        // sets the height to 0 so we don't take up space when we're hidden
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            SizeRequest request = base.GetDesiredSize(widthConstraint, heightConstraint);
            // The width is kept from the base measurement; only the height request becomes 0.
            request.Request = new Size(request.Request.Width, 0);

            return request;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is built only once, for the first element; later element changes
            // reuse it.
            if (Control == null && e.NewElement != null)
            {
                MyWebView webView = new MyWebView(this);
                webView.SetWebViewClient(new OurWebClient(this));
                webView.SetWebChromeClient(new OurWebChromeClient());
                SetNativeControl(webView);
                // Control is only available after SetNativeControl, so the interfaces are added
                // after that call.
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                Control.AddJavascriptInterface(new SymeMex.Platform.Controls.Droid.Media(this), "Media");
                webView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);

                if (Control != null && e.NewElement.Uri != null)
                {
                    Control.LoadUrl(Element.Uri.AbsoluteUri);
                }
            }

            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("jsBridge");
                // Cleanup clears the old element's delegates so that it no longer reaches this
                // renderer.
                e.OldElement.Cleanup();
                Unbind(e.OldElement);
                // A new element shown in the same native view gets the bridge back.
                if (e.NewElement != null)
                    Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
            }
            // Bind runs on every element change; with no current element it does nothing.
            Bind();
        }
    }
}
