/*
 * Bridges JavaScript in the hybrid web view to the survey logic, with Android exposing each
 * exported method to page script under its Export name. Only a weak reference to the renderer is
 * held, so this bridge does not keep a discarded renderer alive.
 */
using System;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using SymeMex.UI;

namespace SymeMex.Platform.Controls.Droid
{
    public class Media : Java.Lang.Object
    {
        private readonly System.WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public Media(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new System.WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        #region Export JavaScript Events

        [Export("click")]
        [JavascriptInterface]
        public string Click(Java.Lang.String id)
        {
            // Clicks are ignored while no survey is available, and the script receives an empty
            // string either way.
            if (SolvaTix.Utils.Locator != null && SolvaTix.Utils.Locator.Survey != null)
            {
                SolvaTix.Utils.Locator.Survey.DoHandleClick(id?.ToString());
            }
            return string.Empty;
        }

        [Export("keydown")]
        [JavascriptInterface]
        public void KeyDown()
        {
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybrid))
            {
                hybrid.Element.ResetStartTime();
            }
        }

        [Export("transferaction")]
        [JavascriptInterface]
        public string TransferAction(Java.Lang.String msfName)
        {
            return SolvaTix.Utils.Locator.Survey.LoadMSF(msfName?.ToString());
        }

        #endregion
    }
}
