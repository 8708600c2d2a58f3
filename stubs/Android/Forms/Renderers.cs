// Stand-in for the renderer base classes of Xamarin.Forms.Platform.Android (and .AppCompat) that the app's own
// renderers derive from: a renderer is an Android view group holding the element it renders and its native control.
// The platform (Platform.cs) creates them for the elements on screen; the bases make the native control as the
// real ones do, so the app's OnElementChanged finds Control set.
using System;
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using AButton = Android.Widget.Button;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Reports the given constraints as the desired size without measuring anything, unlike
        /// Xamarin.Forms, which measures the native view.
        /// </summary>
        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            return new SizeRequest(new Size(widthConstraint, heightConstraint));
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : base(Forms.Context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            AddView(control);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Control?.Layout(0, 0, r - l, b - t);
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use EditorRenderer(Context) instead.")]
        public EditorRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                // Only Text is copied, and only once, when the control is made; the real renderer
                // also applies the editor's other properties and follows later changes.
                SetNativeControl(new FormsEditText(Context) { Text = e.NewElement.Text });
            }
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context) { }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ButtonRenderer(Context) instead.")]
        public ButtonRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                var button = new AButton(Context) { Text = e.NewElement.Text };
                button.Click += (sender, args) => ((IButtonController)Element)?.SendClicked();
                SetNativeControl(button);
            }
        }
    }

    public class SliderRenderer : ViewRenderer<Slider, SeekBar>
    {
        public SliderRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                var seekBar = new SeekBar(Context) { Max = 1000 };
                var slider = e.NewElement;
                // The bar is filled once from the slider, and moving it does not write back to
                // Value, unlike the real renderer, which keeps both in step.
                seekBar.Progress = slider.Maximum > slider.Minimum ? (int)((slider.Value - slider.Minimum) / (slider.Maximum - slider.Minimum) * 1000) : 0;
                SetNativeControl(seekBar);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>Renders a navigation page: a toolbar (the real renderer keeps it in _toolbar) over the current page.</summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        private Toolbar _toolbar;

        public NavigationPageRenderer(Context context) : base(context) { }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use NavigationPageRenderer(Context) instead.")]
        public NavigationPageRenderer() : base(Forms.Context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (_toolbar == null && e.NewElement != null)
            {
                // Only a toolbar is added, and its title is taken once; the pages themselves get
                // no views here, unlike the real renderer.
                _toolbar = new Toolbar(Context) { Title = e.NewElement.CurrentPage?.Title };
                AddView(_toolbar);
            }
        }
    }

    public class MasterDetailPageRenderer : DrawerLayout
    {
        public MasterDetailPageRenderer(Context context) : base(context) { }
    }
}
