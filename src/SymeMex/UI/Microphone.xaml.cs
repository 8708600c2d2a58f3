/*
 * Code-behind for an audio recording page; it forwards button clicks and slider touches to the
 * shared Locator.Microphone object and reacts to that object's events. The constructor sets pause
 * support by platform and routes the back button through HandleBackNav. OnAppearing picks the
 * record or play state depending on whether a file path exists, then subscribes to the model's
 * colour and close events and to the slider's touch events. OnDisappearing stops and cleans up the
 * model, sets Locator.Survey.EnteringFrom to Screen.Microphone, and removes the same handlers, so
 * subscriptions stay paired with each appearance.
 */
using System;
using SymeMex.Models;
using SolvaTix;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    public partial class Microphone : Base
    {
        public Microphone()
        {
            InitializeComponent();

            // On Android, pausing is turned off while a recording is in progress; every other
            // platform allows it.
            if (Device.RuntimePlatform == Device.Android)
            {
                Locator.Microphone.CanPauseDuringRecord = false;
            }
            else
            {
                Locator.Microphone.CanPauseDuringRecord = true;
            }

            // Clears any file name label left over from an earlier visit, since the model is
            // shared through Locator.
            Locator.Microphone.FileNameLabel = string.Empty;
            EnableBackButtonOverride = true;
            // Sets the base page's back-button override so it calls HandleBackNav.
            CustomBackButtonAction = () => HandleBackNav();
        }

        public void HandleBackNav()
        {
            // While recording, Yes stops the recording and deletes the current file, and No does
            // nothing. Neither choice pops the page here; only the not-recording branch closes the
            // dialog directly.
            if (Locator.Microphone.IsRecordingAudio)
            {
                //Is recording, confirm delete
                MessageBox.ShowMessageWithYesNo(Localisation.Resources.MicrophoneStopDiscardCheck, () =>
                {
                    Locator.Microphone.StopRecording();
                    Locator.Microphone.DeleteCurrentFile();
                }, null);
            }
            else
            {
                //Is not recording, just go back
                CloseMicrophoneDialog(null, null);
            }
        }

        void PlaybackSlider_StartTrackingTouch(object sender, object e)
        {
            Locator.Microphone.StartTrackingTouch();
        }

        void PlaybackSlider_StopTrackingTouch(object sender, object e)
        {
            // The slider value is truncated to an int before it is passed on, for example 12.7
            // becomes 12.
            Locator.Microphone.StopTrackingTouch((int)PlaybackSlider.Value);
        }

        void CloseMicrophoneDialog(object sender, EventArgs e)
        {
            PopScreen();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs on every size change, such as a rotation, so the margins are recomputed from
            // the layout's requested height each time.
            UpdateMargins(layout.HeightRequest);
            layout.Margin = PageMargin;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A path that is null, empty or only whitespace counts as no file, so the page starts
            // ready to record.
            if (string.IsNullOrWhiteSpace(Locator.Microphone.FilePath))
            {
                //No file, ready to record
                Locator.Microphone.SetUIWaitingToRecord();
            }
            else
            {
                //We have a file, allow user to play/delete/attach etc..
                Locator.Microphone.SetUIWaitingToPlay();
            }

            // Added on each appearance and removed in OnDisappearing. Without that removal, a
            // second appearance would attach these handlers again and each event would fire them
            // twice.
            Locator.Microphone.SetErrorColour += SetErrorColour;
            Locator.Microphone.SetNormalColour += SetNormalColour;

            PlaybackSlider.TouchDown += PlaybackSlider_StartTrackingTouch;
            PlaybackSlider.TouchUp += PlaybackSlider_StopTrackingTouch;

            Locator.Microphone.CloseMicrophoneDialog += CloseMicrophoneDialog;
        }

        void SetNormalColour(object sender, EventArgs e)
        {
            labelFileName.TextColor = Color.Black;
        }

        void SetErrorColour(object sender, EventArgs e)
        {
            labelFileName.TextColor = Color.Red;
        }

        protected override void OnDisappearing()
        {
            // Stops any recording or playback before CleanUp runs, then sets
            // Locator.Survey.EnteringFrom to Screen.Microphone.
            Locator.Microphone.DoStopClick();
            Locator.Microphone.CleanUp();
            Locator.Survey.EnteringFrom = Screen.Microphone;

            Locator.Microphone.SetErrorColour -= SetErrorColour;
            Locator.Microphone.SetNormalColour -= SetNormalColour;

            Locator.Microphone.CloseMicrophoneDialog -= CloseMicrophoneDialog;

            PlaybackSlider.TouchDown -= PlaybackSlider_StartTrackingTouch;
            PlaybackSlider.TouchUp -= PlaybackSlider_StopTrackingTouch;
            
            base.OnDisappearing();
        }

        /// <summary>
        /// Each click handler below forwards to the model method of the same name and keeps no
        /// state on the page.
        /// </summary>
        protected void DoPlayClick(object sender, EventArgs e)
        {
            Locator.Microphone.DoPlayClick();
        }

        protected void DoRecordClick(object sender, EventArgs e)
        {
            Locator.Microphone.DoRecordClick();
        }

        protected void DoPauseClick(object sender, EventArgs e)
        {
            Locator.Microphone.DoPauseClick();
        }

        protected void DoStopClick(object sender, EventArgs e)
        {
            Locator.Microphone.DoStopClick();
        }

        protected void DoDeleteClick(object sender, EventArgs e)
        {
            Locator.Microphone.DoDeleteClick();
        }

        protected void DoUseClick(object sender, EventArgs e)
        {
            Locator.Microphone.DoUseClick();
        }
    }
}
