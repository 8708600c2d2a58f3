/*
 * Drives the record and playback buttons, slider and labels over a platform audio service that is
 * fetched on first use. A recording starts with DoRecordClick or one of the resume methods, and
 * each of these opens a segment through StartSegment. The shared _recordedBefore and _segmentStart
 * give the elapsed time. A single half-second ticker refreshes the labels, blinks the record
 * opacity, moves the playback slider and stops a recording that reaches MaxRecordingTime. Stopping
 * reads FilePath back from the service and moves the screen to waiting-to-play, while deleting
 * returns it to waiting-to-record. Resumed recordings of a reopened survey go to timestamped extra
 * files, which CombineFiles concatenates.
 */
using System;
using System.IO;
using System.Linq;
using SymeMex.Platform;
using SymeMex.UI;
using SolvaTix;
using Xamarin.Forms;

namespace SymeMex.Models
{
    /// <summary>
    /// Recording and playback of an audio answer (Microphone page) and of the whole-survey recording (the
    /// survey's recording bar), over the platform's audio service. Positions are in milliseconds, times in seconds.
    /// </summary>
    public class MicrophoneViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by SetupAudioService or by the first read of Audio, and every member goes
        /// through Audio.
        /// </summary>
        private IAudioService _audio;
        private string _fileNameLabel = string.Empty;
        private string _timeLabelText = string.Empty;
        private double _recordOpacity = 1.0;
        private double _sliderMaximum = 1;
        private double _sliderValue;
        private bool _playEnabled, _recordEnabled, _pauseEnabled, _stopEnabled, _deleteEnabled, _useEnabled;
        /// <summary>
        /// True while the user drags the slider; the ticker then leaves SliderValue alone so the
        /// thumb does not jump back to the player position.
        /// </summary>
        private bool _tracking;
        /// <summary>
        /// Guards against a second timer: it is true from StartTicker until the callback or CleanUp
        /// clears it, and the timer keeps running only while it stays true.
        /// </summary>
        private bool _ticking;
        /// <summary>
        /// Length of all earlier segments of this recording; the current segment is measured from
        /// _segmentStart by the wall clock.
        /// </summary>
        private TimeSpan _recordedBefore;
        private DateTime _segmentStart;

        public event EventHandler SetNormalColour;
        public event EventHandler SetErrorColour;
        public event EventHandler RecordingStopped;
        public event EventHandler CloseMicrophoneDialog;

        #region Properties

        public string FilePath { get; set; }
        public bool CanPauseDuringRecord { get; set; }
        /// <summary>
        /// In seconds, compared with Recorded by the ticker; the default stops a recording at ten
        /// minutes.
        /// </summary>
        public int MaxRecordingTime { get; set; } = 600;

        /// <summary>
        /// Fetched on first use rather than at construction; SetupAudioService fetches it again.
        /// </summary>
        private IAudioService Audio => _audio ?? (_audio = AppData.AudioService);
        public bool IsRecordingAudio => Audio.IsRecording;
        public bool IsPausedRecording => Audio.RecordingIsPaused;
        public bool MicrophoneIsAvailable => Audio.MicrophoneIsAvailable;

        public string FileNameLabel { get => _fileNameLabel; set => Set(ref _fileNameLabel, value, "FileNameLabel"); }
        public string TimeLabelText { get => _timeLabelText; set => Set(ref _timeLabelText, value, "TimeLabelText"); }
        public double RecordOpacity { get => _recordOpacity; set => Set(ref _recordOpacity, value, "RecordOpacity"); }
        public double SliderMaximum { get => _sliderMaximum; set => Set(ref _sliderMaximum, value, "SliderMaximum"); }
        public double SliderValue { get => _sliderValue; set => Set(ref _sliderValue, value, "SliderValue"); }
        public bool PlayEnabled { get => _playEnabled; set => Set(ref _playEnabled, value, "PlayEnabled"); }
        public bool RecordEnabled { get => _recordEnabled; set => Set(ref _recordEnabled, value, "RecordEnabled"); }
        public bool PauseEnabled { get => _pauseEnabled; set => Set(ref _pauseEnabled, value, "PauseEnabled"); }
        public bool StopEnabled { get => _stopEnabled; set => Set(ref _stopEnabled, value, "StopEnabled"); }
        public bool DeleteEnabled { get => _deleteEnabled; set => Set(ref _deleteEnabled, value, "DeleteEnabled"); }
        public bool UseEnabled { get => _useEnabled; set => Set(ref _useEnabled, value, "UseEnabled"); }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            RaisePropertyChanged(name);
        }

        #endregion Properties

        #region Screen states

        /// <summary>
        /// Replaces the cached service with the current AppData.AudioService.
        /// </summary>
        public void SetupAudioService()
        {
            _audio = AppData.AudioService;
        }

        /// <summary>
        /// The argument order matches the six button properties, and each screen state below is one
        /// call.
        /// </summary>
        private void Buttons(bool play, bool record, bool pause, bool stop, bool delete, bool use)
        {
            PlayEnabled = play;
            RecordEnabled = record;
            PauseEnabled = pause;
            StopEnabled = stop;
            DeleteEnabled = delete;
            UseEnabled = use;
        }

        public void SetUIWaitingToRecord()
        {
            Buttons(false, true, false, false, false, false);
            SliderValue = 0;
            TimeLabelText = Time(TimeSpan.Zero);
            FileNameLabel = string.Empty;
            SetNormalColour?.Invoke(this, EventArgs.Empty);
        }

        private void SetUIRecording()
        {
            Buttons(false, false, CanPauseDuringRecord, true, false, false);
            SetNormalColour?.Invoke(this, EventArgs.Empty);
        }

        public void SetUIWaitingToPlay()
        {
            // Points the service at FilePath so that GetFileDuration reads this recording; its
            // length in milliseconds is shown as mm:ss.
            Buttons(true, true, false, false, true, true);
            Audio.SetFilePath(FilePath);
            TimeLabelText = Time(TimeSpan.FromMilliseconds(Audio.GetFileDuration()));
            FileNameLabel = Path.GetFileName(FilePath) + " " + TimeLabelText;
        }

        public void SetUIPlaying()
        {
            // Only pause and stop are live, and the ticker moves the slider while playback runs.
            Buttons(false, false, true, true, false, false);
            StartTicker();
        }

        public void ResetPlayerUI()
        {
            SliderValue = 0;
            SetUIWaitingToPlay();
        }

        public void UpdateViewForPlayerState()
        {
            // Kept at least 1 so the slider has a non-zero range before the player knows the
            // duration.
            SliderMaximum = Math.Max(1, Audio.PlayerDuration);
            // While the user drags, the label follows the thumb rather than the player, because
            // SliderValue keeps the value the user set.
            if (!_tracking)
            {
                SliderValue = Math.Min(SliderMaximum, Audio.PlayerPosition);
            }
            TimeLabelText = Time(TimeSpan.FromMilliseconds(SliderValue)) + " / " + Time(TimeSpan.FromMilliseconds(Audio.PlayerDuration));
            FileNameLabel = Path.GetFileName(FilePath) + " " + TimeLabelText;
        }

        /// <summary>
        /// Minutes are not wrapped at an hour: 3725 seconds gives "62:05".
        /// </summary>
        private static string Time(TimeSpan time)
        {
            return ((int)time.TotalMinutes).ToString("00") + ":" + time.Seconds.ToString("00");
        }

        #endregion Screen states

        #region Recording

        public void DoRecordClick()
        {
            // A second press while recording is ignored, so the current file and clock are kept.
            if (IsRecordingAudio)
            {
                return;
            }
            if (Audio.RecordStart())
            {
                // The service picks the file name, so FilePath is read back only after the start
                // succeeds.
                FilePath = Audio.GetFilePath();
                StartSegment(TimeSpan.Zero);
            }
            else
            {
                // On failure the button state is unchanged; only the label and the colour report
                // the error.
                FileNameLabel = Localisation.Resources.MicrophoneErrorDefault;
                SetErrorColour?.Invoke(this, EventArgs.Empty);
            }
        }

        private void StartSegment(TimeSpan recordedBefore)
        {
            _recordedBefore = recordedBefore;
            _segmentStart = DateTime.Now;
            SetUIRecording();
            StartTicker();
        }

        /// <summary>
        /// Worked: 30 s before a pause plus a resumed segment started 10 s ago gives 40 s. While
        /// paused, the wall clock is not counted.
        /// </summary>
        private TimeSpan Recorded => _recordedBefore + (IsPausedRecording ? TimeSpan.Zero : DateTime.Now - _segmentStart);

        public void DoPauseClick()
        {
            if (IsRecordingAudio && !IsPausedRecording && CanPauseDuringRecord)
            {
                // Read before RecordPause, because once paused Recorded would drop the segment
                // that just ended.
                TimeSpan recorded = Recorded;
                if (Audio.RecordPause())
                {
                    _recordedBefore = recorded;
                    PauseEnabled = false;
                    RecordOpacity = 1.0;
                }
            }
            else if (Audio.IsPlaying)
            {
                // The same button pauses playback when no pausable recording is running.
                Audio.PlaybackPause();
            }
        }

        public void ResumeRecording()
        {
            // Resuming opens a new segment that counts on top of the time recorded so far.
            if (Audio.RecordResume())
            {
                StartSegment(_recordedBefore);
            }
        }

        /// <summary>
        /// Goes on with the whole-survey recording of a reopened interview in an extra file
        /// (name.EXTRA.time.m4a) that CombineFiles joins to the first one on upload.
        /// </summary>
        public void ResumePartialRecording()
        {
            // Cuts the name at .EXTRA. when FilePath is already an extra part, and otherwise drops
            // the extension, so both rec.m4a and rec.EXTRA.<time>.m4a give rec.
            int extra = FilePath.IndexOf(".EXTRA.", StringComparison.Ordinal);
            string basePath = extra >= 0 ? FilePath.Substring(0, extra) : Path.ChangeExtension(FilePath, null);
            Audio.SetFilePath(FilePath);
            // Length in milliseconds of the file at FilePath, handed to the service as the resume
            // offset and used to seed the clock.
            double recorded = Audio.GetFileDuration();
            // The fixed-width timestamp makes name order match creation order, which CombineFiles
            // relies on when it sorts the parts.
            string extraPath = basePath + ".EXTRA." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".m4a";
            Audio.SetFilePath(extraPath);
            if (Audio.RecordResumeAt(recorded))
            {
                // FilePath moves to the new part only when resuming succeeds; otherwise it keeps
                // the earlier file.
                FilePath = extraPath;
                StartSegment(TimeSpan.FromMilliseconds(recorded));
            }
        }

        public bool LoadPartialSurveyRecording(string path)
        {
            // A blank or missing path leaves FilePath unchanged.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return false;
            }
            FilePath = path;
            return true;
        }

        public void StopRecording()
        {
            // Does nothing when no recording is running, so the Use and auto-stop paths can call
            // it without checking.
            if (IsRecordingAudio)
            {
                Audio.RecordFinish();
                FilePath = Audio.GetFilePath();
                SetUIWaitingToPlay();
                // Clears a half-dimmed blink left by the ticker.
                RecordOpacity = 1.0;
                RecordingStopped?.Invoke(this, EventArgs.Empty);
            }
        }

        public void StopRecordingAndSave()
        {
            StopRecording();
        }

        /// <summary>
        /// Joins the first recording and its extra parts into name.full.m4a; false when the platform cannot.
        /// </summary>
        public bool CombineFiles(string folder, string attachment, out string finalRecording)
        {
            // attachment is expected to be an extra part, and the base is its name up to .EXTRA.
            string basePath = attachment.Substring(0, attachment.IndexOf(".EXTRA.", StringComparison.Ordinal));
            // The first recording comes first, then every extra part in its folder in name order.
            // Files that do not exist are dropped, so a missing first recording leaves only the
            // extras.
            string[] parts = new[] { basePath + ".m4a" }
                .Concat(Directory.GetFiles(Path.GetDirectoryName(attachment), Path.GetFileName(basePath) + ".EXTRA.*.m4a").OrderBy(f => f))
                .Where(File.Exists).ToArray();
            // The out value is set even when ConcatFiles fails.
            finalRecording = basePath + ".full.m4a";
            return Audio.ConcatFiles(parts, finalRecording);
        }

        #endregion Recording

        #region Playback and file

        public void DoPlayClick()
        {
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                return;
            }
            // A paused playback resumes where it stopped and restarts the ticker, which ends
            // itself while playback is paused.
            if (Audio.PlaybackIsPaused)
            {
                Audio.PlaybackResume();
                SetUIPlaying();
            }
            else
            {
                // A fresh start loads FilePath again; the switch to the playing screen is not made
                // here.
                Audio.SetFilePath(FilePath);
                Audio.PlaybackStart();
            }
        }

        public void DoStopClick()
        {
            if (IsRecordingAudio)
            {
                StopRecording();
            }
            else if (Audio.IsPlaying || Audio.PlaybackIsPaused)
            {
                Audio.PlaybackFinish();
            }
        }

        public void PlayerCompletion(object sender, EventArgs e)
        {
            // Has an EventHandler signature so it can be attached to a completion event; the
            // slider goes back to 0 and the file is shown ready to play.
            Audio.PlayerReset();
            ResetPlayerUI();
        }

        public void StartTrackingTouch()
        {
            _tracking = true;
        }

        public void StopTrackingTouch(int position)
        {
            _tracking = false;
            // Seeks the player to the released position in milliseconds and shows it at once,
            // instead of waiting for the next tick.
            Audio.PlayerPosition = position;
            SliderValue = position;
        }

        public void DoDeleteClick()
        {
            DeleteCurrentFile();
        }

        public void DeleteCurrentFile()
        {
            // Releases the player before the file is deleted and FilePath is cleared.
            Audio.PlayerUnitialise();
            if (!string.IsNullOrWhiteSpace(FilePath) && File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            FilePath = string.Empty;
            SetUIWaitingToRecord();
        }

        /// <summary>
        /// The recording is the answer: the page closes and the survey attaches FilePath.
        /// </summary>
        public void DoUseClick()
        {
            // Any running recording is finished first, so FilePath names a complete file when the
            // dialog closes.
            StopRecording();
            CloseMicrophoneDialog?.Invoke(this, EventArgs.Empty);
        }

        public void CleanUp()
        {
            // The ticker stops on its next tick, because its callback returns this flag.
            _ticking = false;
            Audio.EndSession();
        }

        #endregion Playback and file

        /// <summary>
        /// Twice a second while recording or playing: the time shown, the blinking recording bar, the playback
        /// slider, and the end of a recording at MaxRecordingTime.
        /// </summary>
        private void StartTicker()
        {
            // One timer at a time: a call while a timer runs leaves the work to that timer.
            if (_ticking)
            {
                return;
            }
            _ticking = true;
            // Device.StartTimer repeats the callback for as long as it returns true.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                if (IsRecordingAudio)
                {
                    TimeSpan recorded = Recorded;
                    TimeLabelText = Time(recorded);
                    FileNameLabel = "Recording " + TimeLabelText;
                    // Alternates between 1.0 and 0.5 on each tick for a one-second blink; a paused
                    // recording stays at 1.0.
                    RecordOpacity = IsPausedRecording || RecordOpacity < 1.0 ? 1.0 : 0.5;
                    // Example: with the default of 600, the recording stops on the first tick at
                    // or past 10:00, and the message shows that time.
                    if (recorded.TotalSeconds >= MaxRecordingTime)
                    {
                        StopRecordingAndSave();
                        MessageBox.ShowMessage(Localisation.Resources.MicrophoneEndOfRecording + TimeLabelText);
                    }
                }
                else if (Audio.IsPlaying)
                {
                    UpdateViewForPlayerState();
                }
                else
                {
                    // When nothing is recording or playing (playback stopped or paused), the
                    // ticker ends; SetUIPlaying or a new segment restarts it.
                    _ticking = false;
                }
                return _ticking;
            });
        }
    }
}
