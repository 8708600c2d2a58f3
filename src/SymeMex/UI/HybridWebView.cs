/*
 * Cross-platform web view whose work is done by a platform renderer. RunJavascript, LoadHtml and
 * Reload only raise the internal delegates that the renderer assigns, and the bindable Uri,
 * StartTime and Touched hold state shared with it. RegisterAction stores one string callback that
 * InvokeAction calls. Cleanup drops that callback and all three delegates when a renderer lets go
 * of the element.
 */
using System;
using Plugin.Permissions.Abstractions;
using SolvaTix;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SymeMex.UI
{
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(Uri), typeof(HybridWebView), default(Uri), BindingMode.TwoWay);

        public static readonly BindableProperty StartTimeProperty = BindableProperty.Create("StartTime", typeof(DateTime), typeof(HybridWebView), default(DateTime), BindingMode.TwoWay);

        public static readonly BindableProperty TouchedProperty = BindableProperty.Create("Touched", typeof(bool), typeof(HybridWebView), false,
            BindingMode.TwoWay);



        /// <summary>
        /// Serialises calls to RunJavaScriptRequested, so scripts requested from different threads
        /// are dispatched one at a time.
        /// </summary>
        readonly object runJSLock = new object();

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        
        /// <summary>
        /// Only one callback is kept; a later RegisterAction replaces the earlier one.
        /// </summary>
        private Action<string> action;

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            RunJavaScriptRequested = null;
            LoadHtmlRequested = null;
            ReloadRequested = null;
            action = null;
        }

        public void InvokeAction(string data)
        {
            // Nothing runs when no callback is registered or the data is null.
            if (action == null || data == null)
            {
                return;
            }
            action(data);
        }

        /// <summary>
        /// JS uses this during touch events to get a start time and determine if we have an idle timeout
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public bool Touched
        {
            get { return (bool)GetValue(TouchedProperty); }
            set { SetValue(TouchedProperty, value); }
        }

        public void ResetStartTime()
        {
            this.StartTime = DateTime.Now;
        }

        public void RunJavascript(string script, bool? bTouched = null)
        {
            lock (runJSLock)
            {
                // A null bTouched is sent as false.
                RunJavaScriptRequested?.Invoke(this, new RunJavascriptEventArgs(script, bTouched.GetValueOrDefault()));
            }
        }

        /// <summary>
        /// These are plain delegate fields, not events, so assigning one replaces any earlier
        /// handler; while a field is null, the request is dropped.
        /// </summary>
        internal EventHandler<RunJavascriptEventArgs> RunJavaScriptRequested;

        internal EventHandler<LoadHtmlEventArgs> LoadHtmlRequested;

        public void LoadHtml(string contentFullName, string baseUri=null)
        {
            DrabeTor.Info("Entered");
            if (LoadHtmlRequested == null)
            {
                DrabeTor.Info("No handler.");
            }
            LoadHtmlRequested?.Invoke(this, new LoadHtmlEventArgs(contentFullName, baseUri));
        }

        /// <summary>
        /// LoadHtml passes its contentFullName argument in as Html.
        /// </summary>
        internal class LoadHtmlEventArgs : EventArgs
        {
            internal LoadHtmlEventArgs(string html, string baseUri)
            {
                Html = html;
                BaseUri = baseUri;
            }

            public string Html { get; private set; }
            public string BaseUri { get; private set; }
        }

        internal EventHandler ReloadRequested;

        public void Reload()
        {
            // Unlike RunJavascript and LoadHtml, this calls the delegate without a null check, so
            // it needs a renderer to have bound the element.
            this.ReloadRequested(this, null);
        }
    }
}
