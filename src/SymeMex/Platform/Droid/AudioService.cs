/*
 * Records microphone audio to an .m4a file and plays that same file back, using one Android
 * MediaRecorder and one MediaPlayer. The shared _filePath ties the two together: RecordStart picks
 * the path, RecordFinish releases the recorder and prepares the player on that path, and playback
 * reads from it. Flags for recording, recording paused, player initialised and playback paused are
 * kept beside the native objects, and most operations check them before touching the native
 * object. UI changes and messages go through Locator.Microphone and MessageBox, and EndSession
 * releases the recorder and then the player.
 */
using System;
using System.IO;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Interop;
using SymeMex.Localisation;
using SymeMex.UI;
using SolvaTix;
using static SolvaTix.Utils;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace SymeMex.Platform.Droid
{
    public class AudioService : Java.Lang.Object, IAudioService
    {
        /// <summary>
        /// Rebuilt from _filePath on every read. It is null while no path is set or the path is
        /// empty, and playback, initialisation and duration lookup all depend on that.
        /// </summary>
        protected Uri _audioFilePath
        {
            get
            {
                return !string.IsNullOrEmpty(_filePath) ? Uri.FromFile(new File(_filePath)) : null;
            }
        }

        /// <summary>
        /// Static, so it holds the listener for the most recently created recorder. It is replaced
        /// whenever RecordStart has to create a new recorder.
        /// </summary>
        protected static ErrorListener _errorListener;
        
        /// <summary>
        /// On a maximum-duration or maximum-file-size notice during a recording, it stops and saves
        /// through Locator.Microphone and then tells the user. Any other info code is shown as an
        /// error along with its extra value.
        /// </summary>
        public void OnInfo(MediaRecorder mr, [GeneratedEnum] MediaRecorderInfo what, int extra)
        {
            DrabeTor.Info("Info from Media Recorder: " + what, "OnInfo", "Platform/AudioService.cs");

            switch (what)
            {
                case MediaRecorderInfo.MaxDurationReached:

                    if (IsRecording)
                    {
                        Locator.Microphone.StopRecordingAndSave();

                        // The time label is read after the stop, so the message shows the final
                        // length.
                        MessageBox.ShowMessage(Resources.MicrophoneEndOfRecording + Locator.Microphone.TimeLabelText);
                    }
                    break;

                case MediaRecorderInfo.MaxFilesizeReached:

                    if (IsRecording)
                    {
                        Locator.Microphone.StopRecordingAndSave();

                        MessageBox.ShowErrorMessage(Resources.MicrophoneMaximumFilesize);
                    }
                    break;

                default:

                    MessageBox.ShowErrorMessage(Resources.MicrophoneErrorDefault + what + ", " + extra);
                    break;
            }
        }

        public bool MicrophoneIsAvailable
        {
            get
            {
                // Reports whether the device declares microphone hardware, not whether the
                // microphone is free to use.
                return Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.PackageManager.HasSystemFeature("android.hardware.microphone");
            }
        }

        private MediaPlayer player;

        private MediaRecorder recorder;

        private bool _recording;

        private bool _isRecordingPaused;

        private string _filePath;

        private bool _playerInitialised;

        private bool _playerIsPaused;

        public bool RecordingIsPaused
        {
            get
            {
                return _isRecordingPaused;
            }
        }

        public bool IsRecording
        {
            get
            {
                return _recording;
            }
        }

        /// <summary>
        /// 1 is a sentinel for "unknown". PlayerDuration fills it lazily, and both uninitialise
        /// methods set it back to 1.
        /// </summary>
        private int _playerDuration = 1;

        public int PlayerDuration
        {
            get
            {
                // The native duration is queried only while the sentinel is still stored and a
                // prepared player exists.
                if (_playerDuration == 1 && (player != null) && _playerInitialised)
                {
                    _playerDuration = player.Duration;
                }

                return _playerDuration;
            }
        }

        public int PlayerPosition
        {
            get
            {
                // Returns 0 when no player exists. The setter does nothing in that case.
                return (player != null) ? player.CurrentPosition : 0;
            }

            set
            {
                if (player != null)
                    player.SeekTo(value);
            }
        }

        public bool IsPlaying
        {
            get
            {
                return ((player != null) && player.IsPlaying);
            }
        }

        public bool PlaybackIsPaused
        {
            get
            {
                return _playerIsPaused;
            }
        }

        private string _saveFolder;

        private string _fileName;

        /// <summary>
        /// Does nothing while _playerInitialised is set. Otherwise it builds a new player on the
        /// current file and prepares it synchronously.
        /// </summary>
        public void PlayerInitialise()
        {
            if (false == _playerInitialised)
            {
                // A player left from UnitialisePlayer or a failed Prepare is released first.
                PlayerUnitialise();
                player = new MediaPlayer();
                player.Completion += Locator.Microphone.PlayerCompletion;

                // With no path, no data source is set before Prepare. If Prepare throws,
                // _playerInitialised stays false and the next call releases this player first.
                if ((_audioFilePath != null) && !string.IsNullOrWhiteSpace(_audioFilePath.Path))
                {
                    player.SetDataSource(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, _audioFilePath);
                }

                player.Prepare();
                // Caching the duration here means PlayerDuration does not need its lazy read
                // afterwards.
                _playerDuration = player.Duration;

                _playerInitialised = true;
            }
        }

        public void PlayerReset()
        {
            // Rewinds to the start without changing whether the player is playing or paused.
            if (player != null && _playerInitialised)
                player.SeekTo(0);
        }

        public void PlaybackStart()
        {
            DrabeTor.Info("Started.", "PlaybackStart", "Platform/AudioService.cs");
            try
            {
                // The file must exist on disk. A path given through SetFilePath but never written
                // counts as missing.
                if ( (_audioFilePath == null) || !System.IO.File.Exists(_audioFilePath.Path))
                {
                    DrabeTor.Warn("No audio file found.", "PlaybackStart", "Platform/AudioService.cs");
                    MessageBox.ShowErrorMessage("No audio file found.");
                }
                else
                {
                    // Lazy initialisation. An exception from it is handled by the catch below,
                    // which resets the UI to waiting.
                    if (player == null || !_playerInitialised)
                    {
                        DrabeTor.Warn("Unitialised player.", "PlaybackStart", "Platform/AudioService.cs");

                        PlayerInitialise();
                    }

                    // then start/resume as needed
                    if (_playerInitialised && !IsPlaying)
                    {
                        DrabeTor.Info("Player is initialised. Starting playback", "PlaybackStart", "Platform/AudioService.cs");

                        _playerIsPaused = false;
                        player.Start();
                        Locator.Microphone.SetUIPlaying();
                    }

                }

                // Update the view
                DrabeTor.Info("Updating the view for player state..", "PlaybackStart", "Platform/AudioService.cs");
                // Runs on both the missing-file branch and the playing branch.
                Locator.Microphone.UpdateViewForPlayerState();
            }
            catch (Exception ex)
            {
                DrabeTor.Error("EXCEPTION whilst playing audio", ex, "PlaybackStart", "Platform/AudioService.cs");
                MessageBox.ShowMessage(Resources.MicrophonePlaybackFailure);

                Locator.Microphone.SetUIWaitingToPlay();
            }
        }

        public void PlaybackPause()
        {
            // Every condition is checked, so a second pause is a no-op, and _playerIsPaused stays
            // a reliable signal for PlaybackResume.
            if (player != null && _playerInitialised && player.IsPlaying && (false == _playerIsPaused))
            {
                
                DrabeTor.Info("Player is playing. Pausing.", "PlaybackPause", "Platform/AudioService.cs");
                
                player.Pause();
                _playerIsPaused = true;

                Locator.Microphone.SetUIWaitingToPlay();
                Locator.Microphone.PlayEnabled = true;
            }
        }

        public void PlaybackResume()
        {

            // Only continues a pause made by PlaybackPause. Unlike PlaybackStart, it leaves the UI
            // untouched.
            if (player != null && _playerInitialised && _playerIsPaused)
            {
                player.Start();
                _playerIsPaused = false;
            }
        }

        public void PlaybackFinish()
        {
            if (player != null && _playerInitialised)
            {
                // Pauses rather than stops, so the player stays prepared and can be started again
                // without Prepare. Clearing _playerIsPaused stops PlaybackResume from acting
                // afterwards.
                if (player.IsPlaying || _playerIsPaused)
                {
                    player.Pause();
                    _playerIsPaused = false;

                    Locator.Microphone.ResetPlayerUI();
                }
            }
        }

        /// <summary>
        /// Only stores the path. An already initialised player keeps the old file until it is
        /// uninitialised.
        /// </summary>
        public void SetFilePath(string path)
        {
            _filePath = path;
        }

        public string GetFilePath()
        {
            return _filePath ?? string.Empty;
        }

        public bool RecordStart()
        {
            return RecordStart(false);
        }

        /// <summary>
        /// With partial true, the current _filePath is kept. With partial false, a new timestamped
        /// name is made. Either way, an existing file at that path is deleted before recording, so
        /// the new take replaces it.
        /// </summary>
        public bool RecordStart(bool partial)
        {
            bool _startSuccess = false;

            try
            {
                // We may already have a save location if we are resuming a save
                if (string.IsNullOrWhiteSpace(_saveFolder))
                {
                    // get new save location + file
                    var save = new SaveToLocation();
                    // The folder is fetched once and reused by every later recording of this
                    // instance.
                    save.GetSaveLocation(out _saveFolder);
                }

                if (!partial)
                {
                    // The name is the prefix plus a 14-digit local timestamp to the second. Two
                    // starts in the same second get the same path, and the second start deletes
                    // the first file.
                    _fileName = string.Format("AudioSMAAndroid{0}.m4a", DateTime.Now.ToString("yyyyMMddHHmmss"));
                    _filePath = System.IO.Path.Combine(_saveFolder, _fileName);
                }

                if (System.IO.File.Exists(_filePath))
                {
                    System.IO.File.Delete(_filePath);
                }

                // A recorder exists here only when no RecordFinish has run since it was created.
                // Reset puts a reused recorder back to its initial state before it is configured.
                if (null == recorder)
                {
                    recorder = new MediaRecorder();

                    _errorListener = new ErrorListener();
                    recorder.SetOnErrorListener(_errorListener);
                }

                recorder.Reset();

                // MediaRecorder needs this order: source, then output format, then encoder and
                // parameters, then output file, then Prepare and Start. Settings are mono AAC at
                // 16000 Hz and 22000 bit/s.
                recorder.SetAudioSource(AudioSource.Mic);
                recorder.SetOutputFormat(OutputFormat.Mpeg4);
                recorder.SetAudioEncoder(AudioEncoder.Aac);
                recorder.SetAudioChannels(1);
                recorder.SetAudioSamplingRate(16000);
                recorder.SetAudioEncodingBitRate(22000);
                recorder.SetOutputFile(_filePath);

                recorder.Prepare();
                recorder.Start();

                // Any player on a previous file is released, so playback has to be prepared again
                // after recording, which RecordFinish does.
                if (_playerInitialised)
                    PlayerUnitialise();

                _recording = true;

                _startSuccess = _recording;
            }
            catch (Exception e)
            {
                // On any failure the method returns false and leaves _recording as it was.
                DrabeTor.Error("EXCEPTION whilst Starting recording", e, "RecordStart", "Platform/AudioService.cs");
                Console.Out.WriteLine(e.StackTrace);
            }

            return _startSuccess;
        }

        public bool RecordPause()
        {
            bool pauseOK = false;

            try
            {
                // Returns false with no change when there is no recorder, nothing is recording, or
                // the recording is already paused. Exceptions are logged and also give false.
                if ((null != recorder) && _recording && !_isRecordingPaused)
                {
                    recorder.Pause();

                    _isRecordingPaused = true;

                    pauseOK = true;
                }
            }
            catch (Exception e)
            {
                DrabeTor.Error("Exception pausing recording", e, "RecordPause", "Platform/AudioService.cs");
            }

            return pauseOK;
        }

        public bool RecordResume()
        {
            bool resumeOK = false;

            try
            {
                // Does not check _recording. It relies on _isRecordingPaused being set only by
                // RecordPause and being cleared on finish.
                if ((null != recorder) && _isRecordingPaused)
                {
                    recorder.Resume();

                    _isRecordingPaused = false;

                    resumeOK = true;
                }
            }
            catch (Exception e)
            {
                DrabeTor.Error("Exception resuming recording", e, "RecordResume", "Platform/AudioService.cs");
            }

            return resumeOK;
        }

        public void RecordFinish()
        {
            if ((null != recorder) && _recording)
            {
                // The recorder is released after every finish, so the next RecordStart creates a
                // new one with a new error listener. Stop throws when no audio has arrived yet (a
                // stop right after the start); the recorder is released all the same.
                try
                {
                    recorder.Stop();
                }
                catch (Exception e)
                {
                    DrabeTor.Error("Exception stopping recording", e, "RecordFinish", "Platform/AudioService.cs");
                }

                if (null != recorder)
                {
                    recorder.Release();
                    recorder = null;
                }

                // Asks the media scanner to index the new file.
                MediaScannerConnection.ScanFile(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, new string[] { _filePath }, null, null);
            }

            // The flags are cleared even when there was no recorder. The player is then prepared
            // on the file, outside any try, so an exception from it reaches the caller.
            _recording = false;
            _isRecordingPaused = false;

            PlayerInitialise();
        }

        /// <summary>
        /// Only resets the flags. The native player stays allocated until the next PlayerInitialise
        /// releases it.
        /// </summary>
        public void UnitialisePlayer()
        {
            _playerDuration = 1;
            _playerInitialised = false;
        }

        /// <summary>
        /// Returns the file's length in milliseconds as read from its metadata, or 0 when retrieval
        /// fails. The retriever is released in every case.
        /// </summary>
        public double GetFileDuration()
        {
            double fileLength = 0D;
            MediaMetadataRetriever mmr = new MediaMetadataRetriever();

            try
            {
                mmr.SetDataSource(_audioFilePath.Path);
                fileLength = Convert.ToDouble(mmr.ExtractMetadata(MetadataKey.Duration));
            }
            catch (Exception e)
            {
                DrabeTor.Error("Exception getting file duration ", e, "GetFileDuration", "Platform/AudioService.cs");
            }
            finally
            {
                mmr.Release();
            }

            return fileLength;
        }

        public bool RecordResumeAt(double insertPoint)
        {
            bool resumeOK = false;
            // Milliseconds to seconds. For example, 45000 becomes 45, and with MaxRecordingTime at
            // 120, remainingTime is 75.
            double insertInSeconds = insertPoint/1000f;

            try
            {
                double remainingTime = (Locator.Microphone.MaxRecordingTime - insertInSeconds);

                if (remainingTime > 0)
                {
                    // A partial start reuses _filePath, and RecordStart deletes the file there, so
                    // the new recording replaces the earlier one.
                    resumeOK = RecordStart(true);
                    //start recording again, if the recorder started
                    _recording = resumeOK;
                    _isRecordingPaused = false;

                    Console.WriteLine("ResumeRecording: Resuming for " + remainingTime.ToString() + " seconds");
                }
                else
                {
                    MessageBox.ShowMessage(Resources.MicrophoneEndOfRecording);
                }
            }
            catch (Exception e)
            {
                DrabeTor.Error("Exception: could not resume recording ", e, "RecordResumeAt", "Platform/AudioService.cs");
            }

            return resumeOK;
        }

        public bool ConcatFiles(string[] audioFiles, string outputFile)
        {
            return false;
        }

        /// <summary>
        /// The completion handler is detached before release so the released player cannot call
        /// back. Release frees the native player and Dispose frees the managed peer.
        /// </summary>
        public void PlayerUnitialise()
        {
            _playerDuration = 1;
            _playerInitialised = false;

            if (null != player)
            {
                player.Completion -= Locator.Microphone.PlayerCompletion;
                player.Release();
                player.Dispose();
                player = null;
            }
        }

        public void RecorderUninitialise()
        {
            if (null != recorder)
            {
                // Stops only a running or paused recording. Stop is not wrapped in a try, so an
                // exception from it skips the release.
                if (_recording || _isRecordingPaused)
                {
                    recorder.Stop();
                    _recording = false;
                    _isRecordingPaused = false;
                }

                recorder.Release();
                recorder.Dispose();
                recorder = null;
            }
        }

        /// <summary>
        /// Releases the recorder first, then the player.
        /// </summary>
        public void EndSession()
        {
            RecorderUninitialise();
            PlayerUnitialise();
        }
    }
}
