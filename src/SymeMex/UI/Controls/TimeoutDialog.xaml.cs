/*
 * Builds a countdown message dialog whose text counts down once per second and which raises the OK
 * event by itself when the count runs out. Its layout is styled in code for Android or iOS. The
 * constructor reads the message and the number of seconds from settings, shows the first value and
 * starts a one-second timer. Each tick either refreshes the text through SolvaTix.DispatchAdapter
 * or, once the count is used up, stops the timer and raises OK. A tap on OK or Cancel also stops
 * the timer before raising its event.
 */
using System;
using System.Timers;
using Xamarin.Forms;

namespace SymeMex.UI.Controls
    {
    public partial class TimeoutMessageDialog : ContentView
        {
        /// <summary>
        /// Fires every 1000 ms once the constructor enables it. StopTimer disables it and drops the
        /// reference.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Seconds still to show. ReloadMessage displays this value and then lowers it by one, and
        /// tick ends the countdown once it is zero or below.
        /// </summary>
        private int iTimeLeft;
        /// <summary>
        /// Message template. Each "{x}" in it is replaced with the current seconds left.
        /// </summary>
        private string strtimeoutmessage;

        public EventHandler OKClickEvent { get; set; }
        

        public EventHandler CancelClickEvent { get; set; }

        public TimeoutMessageDialog()
            {
            InitializeComponent();
           
            // Only Android and iOS get code styling here; on other platforms the XAML values
            // stand.
            if (Device.RuntimePlatform == Device.Android)
                {
                BackgroundColor = new Color(0, 0, 0, 0.6);
                AppleDivider1.IsVisible = false;
                AppleDivider2.IsVisible = false;
                layout.CornerRadius = 3;
                layout.WidthRequest = 510;
                layout.MinimumHeightRequest = 75;
                layout.Padding = 18;
                layout.Opacity = 0.90;
                layout.HasShadow = true;

                DialogFrame.BackgroundColor = Color.Transparent;
                DialogFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
                DialogFrame.VerticalOptions = LayoutOptions.FillAndExpand;

                textviewMessage.FontSize = 16;
                textviewMessage.TextColor = Color.Black;
                textviewMessage.HeightRequest = 50;
                textviewMessage.VerticalTextAlignment = TextAlignment.Start;
                textviewMessage.HorizontalTextAlignment = TextAlignment.Start;

                buttonbar.VerticalOptions = LayoutOptions.End;

                btnOK.HeightRequest = 25;
                btnOK.WidthRequest = 40;
                btnOK.BackgroundColor = Color.Transparent;
                btnOK.TextColor = Color.Teal;
                btnOK.VerticalOptions = LayoutOptions.End;
                btnOK.HorizontalOptions = LayoutOptions.End;

                btnCancel.HeightRequest = 25;
                btnCancel.WidthRequest = 50;
                btnCancel.BackgroundColor = Color.Transparent;
                btnCancel.TextColor = Color.Teal;
                btnCancel.VerticalOptions = LayoutOptions.End;
                btnCancel.HorizontalOptions = LayoutOptions.EndAndExpand;

                }
            else if (Device.RuntimePlatform == Device.iOS)
                {
                layout.CornerRadius = 15;
                layout.HeightRequest = 120;
                layout.WidthRequest = 270;
                layout.Opacity = 0.8;
                layout.HasShadow = false;
                layout.Padding = 0;

                DialogFrame.BackgroundColor = Color.Transparent;
                DialogFrame.Spacing = 0;
                DialogFrame.Padding = 0;
                DialogFrame.Margin = 0;

                textviewMessage.HeightRequest = 70;
                textviewMessage.FontSize = 13;
                textviewMessage.HorizontalTextAlignment = TextAlignment.Center;
                textviewMessage.VerticalTextAlignment = TextAlignment.Center;

                buttonbar.VerticalOptions = LayoutOptions.End;
                buttonbar.HeightRequest = 44;
                buttonbar.Spacing = 0;

                btnCancel.HorizontalOptions = LayoutOptions.Start;
                btnCancel.WidthRequest = 135;
                btnCancel.FontSize = 16;

                btnOK.HorizontalOptions = LayoutOptions.End;
                btnOK.WidthRequest = 135;
                btnOK.FontSize = 16;
                }

            strtimeoutmessage = Settings.Instance.TimeoutMessage;
            if (string.IsNullOrWhiteSpace(strtimeoutmessage) == true)
                {
                strtimeoutmessage = Localisation.Resources.SettingsDefaultTimeoutMessage;
                }
            // A setting of 0 becomes 10 seconds: the constructor shows 10 and leaves 9, ticks show
            // 9 down to 1, and the next tick, about ten seconds in, raises OK. A negative setting
            // is kept, so it is shown once and the first tick already raises OK.
            iTimeLeft = Settings.Instance.TimeoutMessageTime;
            if (iTimeLeft == 0)
                {
                iTimeLeft = 10;
                }
            timer = new Timer();
            timer.Elapsed += tick;
            timer.Interval = 1000;
            timer.Enabled = true;
            // Shows the starting count at once rather than after the first second.
            ReloadMessage();
            }

        protected void tick(object source, ElapsedEventArgs e)
            {
            if (iTimeLeft <= 0)
                {
                CallOk();
                }
            else
                {
                SolvaTix.DispatchAdapter.Invoke(ReloadMessage);
                }
            }

        private void CallOk()
            {
			DrabeTor.Info("Start");
            SolvaTix.DispatchAdapter.Invoke(() =>
                {
                    // Stopping the timer before raising OK ends the countdown.
                    StopTimer();
                    OKClickEvent(this, EventArgs.Empty);
                });
            }

        private void OK_Click(Object sender, EventArgs e)
            {
            // With no subscriber a tap does nothing, and the countdown keeps running.
            if (OKClickEvent != null)
                {
                
                SolvaTix.DispatchAdapter.Invoke(() =>
                    {
                        // The timer stops before the handler runs, so the countdown ends with the
                        // user's choice.
                        StopTimer();
                        OKClickEvent(sender, e);
                    });
                }
            }

        private void Cancel_Click(Object sender, EventArgs e)
            {
            if (CancelClickEvent != null)
                {
                
                SolvaTix.DispatchAdapter.Invoke(() =>
                    {
                        StopTimer();
                        CancelClickEvent(sender, e);
                    });
                }
            }

        private void ReloadMessage()
            {
            string strMessageToPost = strtimeoutmessage;
            // The "0" custom format prints the integer with no decimals, so 7 becomes "7".
            string strTimeLeft = String.Format("{0:0}", iTimeLeft);
            strMessageToPost = strMessageToPost.Replace("{x}", strTimeLeft);
            // Lowering after the text is built means tick compares against the next value to show,
            // not the one on screen.
            iTimeLeft -= 1;
            textviewMessage.Text = strMessageToPost;
			DrabeTor.Info("ReloadMessage:" + strMessageToPost);
            }

        public void StopTimer()
            {
            if (timer != null)
                {
                timer.Enabled = false;
                // Dropping the reference makes any later StopTimer call, from a tap or the
                // automatic OK, do nothing.
                timer = null;
				DrabeTor.Info("Dialog Stoptimer - stopped and removed timer.");
                }   
            }
        }
    }
