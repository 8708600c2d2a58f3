/*
 * Registers Android renderers that adjust stock controls: editors get a Done key on the keyboard,
 * buttons keep the case of their text, and a custom slider reports touch start, touch end and user
 * drags. A Java bridge object exposes invokeAction to JavaScript in a web view and forwards its
 * string to the hybrid web view renderer's element.
 */
using System;
using Android.Content;
using Android.Webkit;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Views.Animations;
using Animation = Android.Views.Animations.Animation;
using AndroidX.AppCompat.Widget;
using Android.Views;
using AndroidX.DrawerLayout.Widget;

[assembly: ExportRenderer(typeof(Editor), typeof(SymeMex.UI.OurEditorRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(SymeMex.UI.FlatButtonRenderer))]
[assembly: ExportRenderer(typeof(SymeMex.UI.Slider), typeof(SymeMex.UI.SliderRenderer))]

namespace SymeMex.UI
    {
    ///
    /// Editor customization
    ///
    public class OurEditorRenderer : EditorRenderer
        {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
            {
            base.OnElementChanged(e);
            if (Control != null)
                {
                // The soft keyboard's action key shows Done for this editor.
                Control.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                };
            }
        }

    ///
    /// Can't set Caps='none' for a (native) Button
    /// See http://forums.xamarin.com/discussion/25161/cant-set-caps-none-for-a-native-button
    ///
    public class FlatButtonRenderer : ButtonRenderer
        {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
            {
            base.OnElementChanged(e);
            // Android buttons draw their text in capitals by default; this keeps the text as it
            // was set.
            Control.SetAllCaps(false);
            }
        }

    public class JSBridge : Java.Lang.Object
        {
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        /// <summary>
        /// Held weakly so the bridge, which the web view keeps, does not keep the renderer alive.
        /// </summary>
        public JSBridge(HybridWebViewRenderer hybridRenderer) => hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);

        /// <summary>
        /// Both attributes are needed for JavaScript to call this method by the name invokeAction.
        /// </summary>
        [JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
            {
            HybridWebViewRenderer hybridRenderer;

            // Once the renderer has been collected, calls from the page are dropped.
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
                {
                hybridRenderer.Element.InvokeAction(data);
                }
            }
        }

    public class SliderRenderer : Xamarin.Forms.Platform.Android.SliderRenderer
        {
        public SliderRenderer(Context context) : base(context) { }

        Android.Widget.SeekBar hookedSeekBar;

        /// <summary>
        /// Handlers are added once for each native seek bar, on the first layout pass that finds it,
        /// so a touch or drag raises the slider events once.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
            base.OnLayout(changed, l, t, r, b);

            var slider = (Slider) Element;

            if (Control != null && Control != hookedSeekBar)
                {
                var seekBar = hookedSeekBar = Control;

                seekBar.StartTrackingTouch += (sender, args) =>
                    {
                        slider.TouchDownEvent(this, EventArgs.Empty);
                    };

                seekBar.StopTrackingTouch += (sender, args) =>
                    {
                        slider.TouchUpEvent(this, EventArgs.Empty);
                    };

                seekBar.ProgressChanged += (sender, args) =>
                {
                    // Only changes made by the user are mapped back, so setting the value from
                    // code does not echo through this handler.
                    if (args.FromUser)
                        {
                        // Maps the native progress, taken as 0 to 1000, onto the slider range.
                        // With Minimum 0, Maximum 50 and Progress 250, the value is 0 + 50 × 250 /
                        // 1000 = 12.5.
                        slider.Value = slider.Minimum + ((slider.Maximum - slider.Minimum) * args.Progress) / 1000.0;
                        };
                };
                }
            }
        }
    }
