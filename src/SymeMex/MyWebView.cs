/*
 * An Android WebView and its two clients for the survey screen. MyWebView treats touches, page
 * loads and a redraw of a different area as activity. For each one it resets the start time on the
 * renderer's element, and on touches and loads it also sets the Touched flag. OurWebClient sends
 * links that carry a query string to the survey engine and loads the HTML it returns, and opens
 * http links outside the view. OurWebChromeClient answers page geolocation requests. It grants a
 * request only when location permission is held and a device location-settings check reports
 * success.
 */
using System;
using Android.Content;
using Android.Webkit;
using Android.Util;
using Android.OS;
using SymeMex.UI;

namespace SymeMex
{
    /// <summary>
    /// WebView that reports user activity to the element of the renderer that created it, and
    /// applies the survey's browser settings when it is built.
    /// </summary>
    public class MyWebView : Android.Webkit.WebView
    {
        /// <summary>
        /// Set only by the renderer constructor. When it is null, as after the other constructors,
        /// activity reporting does nothing.
        /// </summary>
        HybridWebViewRenderer _myRenderer;
        /// <summary>
        /// Clip rectangle from the previous draw. It is reset to null on each page load, so the
        /// first draw of a page only records it.
        /// </summary>
        private Android.Graphics.Rect LastClipBounds;

        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            // Stops parent views from intercepting the gesture, and marks every touch as activity
            // with Touched set to true.
            RequestDisallowInterceptTouchEvent(true);
            ResetStartTimeAndTouched(true);
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Passing null resets only the start time and leaves the Touched flag as it is.
        /// </summary>
        public void ResetStartTimeAndTouched(bool? touched = null)
        {
            if (_myRenderer != null && _myRenderer.Element != null)
            {
                _myRenderer.Element.ResetStartTime();
                if (touched != null) { _myRenderer.Element.Touched = (bool)touched; }
            }
        }

        public MyWebView(Context context) : base(context)
        {
            Init();
        }

        public MyWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }
        /// <summary>
        /// Constructor used by the Java bridge; it skips Init and has no renderer.
        /// </summary>
        protected MyWebView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public MyWebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        /// <summary>
        /// renderer.Element is used directly here, so it must already be set; the start time is
        /// recorded before the settings are applied.
        /// </summary>
        public MyWebView(HybridWebViewRenderer renderer) : base(renderer.Context)
        {
            _myRenderer = renderer;
            _myRenderer.Element.StartTime = DateTime.Now;
            Init();
        }

        void Init()
        {
            Settings.JavaScriptEnabled = true;
            Settings.LoadsImagesAutomatically = true;
            Settings.DefaultTextEncodingName = "UTF-8";
            Settings.UseWideViewPort = true;
            // History, form data and cache are cleared each time a view is constructed.
            ClearHistory();
            ClearFormData();
            ClearCache(true);
            ScrollBarStyle = Android.Views.ScrollbarStyles.OutsideOverlay;
            ScrollbarFadingEnabled = true;
            Settings.SetGeolocationEnabled(true);
            Settings.SetGeolocationDatabasePath(AppData.DataFolder);

            Settings.JavaScriptCanOpenWindowsAutomatically = true;
            Settings.DatabaseEnabled = true;
            Settings.DomStorageEnabled = true;
            Settings.SetSupportZoom(true);
            Settings.BuiltInZoomControls = true;
            Settings.DisplayZoomControls = false;

            // Devices at KitKat or below turn plugins on and draw in software; newer devices use a
            // hardware layer.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
            {
                DrabeTor.Info("Plugins ON");
                Settings.SetPluginState(WebSettings.PluginState.On);
                SetLayerType(Android.Views.LayerType.Software, null);
            }
            else
            {
                SetLayerType(Android.Views.LayerType.Hardware, null);
            }
        }

        public override void LoadUrl(string url)
        {
            // Loads that go through the standard override always count as touched.
            LoadUrl(url, true);
        }
        public void LoadUrl(string url, bool bSetTouched)
        {
            // Ensure onDraw is called
            SetWillNotDraw(false);
            ResetStartTimeAndTouched(bSetTouched);
            // Clearing the stored bounds stops the first draw of the new page from counting as
            // activity.
            LastClipBounds = null;
            base.LoadUrl(url);
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            // Only a draw whose clip rectangle differs from the previous one counts as activity,
            // for example after scrolling; repeated draws of the same area do not.
            if (LastClipBounds != null)
            {
                // Check if the area to be drawn is different
                if (LastClipBounds.Top != canvas.ClipBounds.Top ||
                    LastClipBounds.Bottom != canvas.ClipBounds.Bottom ||
                    LastClipBounds.Left != canvas.ClipBounds.Left ||
                    LastClipBounds.Right != canvas.ClipBounds.Right)
                {
                    // Otherwize, if OnDraw is called multiple times in a row it will 
                    // think activity is occuring everytime even when it isnt really 
                    // onDraw is not called as often as onTouch and onDraw generally gets
                    // called multiple times per call of onTouch or onLoad and possibly more
                    // see events that lag here: https://developer.android.com/reference/android/view/View.html#onDraw(android.graphics.Canvas)
                    // though onDraw can also occur when the screen is moved...
                    ResetStartTimeAndTouched();
                    // Called without an argument, so a redraw resets the start time but leaves
                    // Touched as it is.
                    LastClipBounds = canvas.ClipBounds;
                }
            }
            else
            {
                LastClipBounds = canvas.ClipBounds;
            }
            base.OnDraw(canvas);
        }
    }

    class OurWebClient : WebViewClient
    {
        /// <summary>
        /// Weak reference, so this client does not keep the renderer alive.
        /// </summary>
        protected readonly WeakReference<HybridWebViewRenderer> WebHybrid;

        public OurWebClient(HybridWebViewRenderer webHybrid)
        {
            WebHybrid = new WeakReference<HybridWebViewRenderer>(webHybrid);
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // The request-based overload passes the URL text to the string overload, so both go
            // through the same routing.
            return ShouldOverrideUrlLoading(view, request.Url.ToString());
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            bool retVal = false;
            string[] urlResolved = url.Split('?');

            string strTarget;
            strTarget = urlResolved.Length == 2 ? urlResolved[1] : String.Empty;

            if (strTarget != String.Empty)
            {
                String sResult;
                sResult = SolvaTix.Utils.Locator.Survey.ContinueSurvey(strTarget);
                // The returned HTML is loaded with the survey folder as its base URL, so relative
                // links in it resolve against that folder. The link counts as handled even when
                // the result is empty.
                if (sResult != string.Empty)
                    view.LoadDataWithBaseURL(Uri.EscapeUriString("file://" + SolvaTix.Utils.Locator.Survey.Surveyfoldername + "/"), sResult, "text/html", "UTF-8", String.Empty);
                retVal = true;
            }
            else if (url.StartsWith("http"))
            {
                // Links starting with "http" open outside this view. Any other URL without a query
                // returns false and loads in the WebView as usual.
                Xamarin.Forms.Device.OpenUri(new Uri(url));
                retVal = true; // lets Android know that we've taken care of the link
            }

            return retVal;
        }
    }

    class OurWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Console log messages from the page are not handled.
        /// </summary>
        /// <param name="cmsg">The log information.</param>
        public override bool OnConsoleMessage(ConsoleMessage cmsg)
        {
            // Returning false leaves page console messages to the default handling.
            return false;
        }

        /// <summary>
        /// The callback runs only after both awaits finish. Passing false for retain means the
        /// answer is not remembered for later requests from that origin.
        /// </summary>
        public override async void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            bool hasPermissions = await Permissions.HasLocationPermission();
            if (hasPermissions)
            {
                hasPermissions = await TrySetLocationOn();
            }
            callback.Invoke(origin, hasPermissions, false);
        }

        /// <summary>
        /// Asks the user to turn on location services if they are turned off.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> TrySetLocationOn()
        {
            // Update intervals in milliseconds: 60000 for normal updates and 50000 for the
            // fastest.
            long milliseconds = 1000L * 60L;             // need at least 1 min updates between location updates 
            long fastestMilliseconds = 1000L * 50L;      // fastest updates are 50 seconds between location updates 
            bool OK = false;

            try
            {
                Android.Gms.Common.Apis.GoogleApiClient _googleApiClient = new Android.Gms.Common.Apis.GoogleApiClient.Builder(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity)
                                                                    .AddApi(Android.Gms.Location.LocationServices.API)
                                                                    .Build();
                _googleApiClient.Connect();

                Android.Gms.Location.LocationRequest locationRequest = Android.Gms.Location.LocationRequest.Create()
                                                                        .SetPriority(Android.Gms.Location.LocationRequest.PriorityBalancedPowerAccuracy)
                                                                        .SetInterval(milliseconds)
                                                                        .SetFastestInterval(fastestMilliseconds);

                var locationSettingsRequestBuilder = new Android.Gms.Location.LocationSettingsRequest.Builder()
                                                        .AddLocationRequest(locationRequest);
                // SetAlwaysShow(false) leaves out the always-show option on the location settings
                // request.
                locationSettingsRequestBuilder.SetAlwaysShow(false);

                var locationSettingsResult = await Android.Gms.Location.ISettingsApiExtensions.CheckLocationSettingsAsync(Android.Gms.Location.LocationServices.SettingsApi,
                                                                                                                              _googleApiClient,
                                                                                                                              locationSettingsRequestBuilder.Build());
                // If the user can fix the settings, the system dialog opens with request code
                // LocationIntent.
                // This call still returns false because the status is not Success.
                if (locationSettingsResult.Status.StatusCode == Android.Gms.Location.LocationSettingsStatusCodes.ResolutionRequired)
                {
                    // EnteringFrom is set to LocationDialog before the resolution dialog starts,
                    // whose result arrives with the LocationIntent request code.
                    SolvaTix.Utils.Locator.Survey.EnteringFrom = Models.Screen.LocationDialog;
                    locationSettingsResult.Status.StartResolutionForResult(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, SolvaTix.Constants.LocationIntent);
                }

                // Only a Success status returns true; an exception anywhere above also leaves the
                // result false.
                OK = locationSettingsResult.Status.StatusCode == Android.Gms.Common.Apis.CommonStatusCodes.Success;
                DrabeTor.Info("Device Location Setting result: " + locationSettingsResult.Status.StatusCode.ToString());
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception setting Location", ex);
            }
            return OK;
        }
    }
}
