/*
 * Three-option segmented selector: Submitted holds the chosen SubmitMessage (eDefault, eNone or
 * eCustom), and ShowButton repaints the three frames and labels so that only the chosen one is
 * filled. Clicks go through SetDefault, SetCustom or SetNone, which assign Submitted. Its setter
 * stores the value and repaints, and the property-changed callback sends binding changes through
 * that same setter. Enabled follows the same store-and-repaint pattern.
 */
using System;
using SolvaTix;
using SymeMex;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SnapXForms.UI
{
    public partial class SegmentedButton : ContentView
    {
        public SegmentedButton()
        {
            // InitializeComponent must run first because it creates the named frames and labels
            // that ShowButton paints; the first paint shows the eDefault segment, which is the
            // property's default.
            InitializeComponent();
            ShowButton(1.0);
                
        }

        /// <summary>
        /// OneWayToSource means the control pushes its selection out to the bound source instead of
        /// reading it from there.
        /// </summary>
        public static readonly BindableProperty SubmittedProperty =
            BindableProperty.Create(nameof(Submitted), typeof(SubmitMessage), typeof(SegmentedButton),
            SubmitMessage.eDefault,
            BindingMode.OneWayToSource,
            propertyChanged: OnSelectedPropertyChanged);

        private static void OnSelectedPropertyChanged(BindableObject d, object oldValue, object newValue)
        {
            (d as SegmentedButton).Submitted = ((SubmitMessage?)newValue).GetValueOrDefault();
        }

		public SubmitMessage Submitted
		{
            get => (SubmitMessage)GetValue(SubmittedProperty);
            set
            {
                SetValue(SubmittedProperty, value);
                ShowButton(1.0);
            }
		}
        public static readonly BindableProperty EnabledProperty =
            BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(SegmentedButton),
            true,
            BindingMode.OneWayToSource,
            propertyChanged: OnEnabledPropertyChanged);

        private static void OnEnabledPropertyChanged(BindableObject d, object oldValue, object newValue)
        {
            (d as SegmentedButton).Enabled = ((bool?)newValue).GetValueOrDefault();
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set
            {
                SetValue(EnabledProperty, value);
                ShowButton(1.0);
            }
        }

        public void ShowButton(double opacity)
		{
			try
			{
                
                // Example: eCustom gives the custom frame the 0BB1DA fill and white text, while
                // the default and none segments get transparent frames with 0BB1DA text; a value
                // outside the three cases leaves the colours as they were.
                switch (this.Submitted)
				{
					case SubmitMessage.eDefault:
						btnDefaultFrame.BackgroundColor = ButtonColor;
						btnDefault.TextColor = Color.White;
						btnNoneFrame.BackgroundColor = Color.Transparent;
						btnNone.TextColor = ButtonColor;
						btnCustomFrame.BackgroundColor = Color.Transparent;
						btnCustom.TextColor = ButtonColor;
						break;
					case SubmitMessage.eNone:
						btnDefaultFrame.BackgroundColor = Color.Transparent;
						btnDefault.TextColor = ButtonColor;
						btnNoneFrame.BackgroundColor = ButtonColor;
						btnNone.TextColor = Color.White;
						btnCustomFrame.BackgroundColor = Color.Transparent;
						btnCustom.TextColor = ButtonColor;
						break;
					case SubmitMessage.eCustom:
						btnDefaultFrame.BackgroundColor = Color.Transparent;
						btnDefault.TextColor = ButtonColor;
						btnNoneFrame.BackgroundColor = Color.Transparent;
						btnNone.TextColor = ButtonColor;
						btnCustomFrame.BackgroundColor = ButtonColor;
						btnCustom.TextColor = Color.White;
						break;
				}
			}
			catch (Exception e)
			{
                // Failures are logged rather than rethrown, so a repaint error does not escape the
                // property setters or the constructor.
                DrabeTor.Error("Exception showing segmented button", e);
			}
		}
		private Color ButtonColor => Color.FromHex("0BB1DA");

        public void SetDefault(object sender, EventArgs e)
        {
            this.Submitted = SubmitMessage.eDefault;
        }

        public void SetCustom(object sender, EventArgs e)
        {
            this.Submitted = SubmitMessage.eCustom;
        }

        public void SetNone(object sender, EventArgs e)
        {
            this.Submitted = SubmitMessage.eNone;
        }
    }
}
