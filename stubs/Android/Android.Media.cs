// Stand-in for Mono.Android's Android.Media. The recorder records by the clock: on Stop it writes a real
// audio file (PCM WAV, silent, mono, at the sampling rate set) as long as the time spent recording. The player
// and the metadata retriever read that file's duration back; the player plays by the clock and raises
// Completion at the end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Android.Media
{
    /// <summary>
    /// The recorder times itself with a Stopwatch and writes a silent 16-bit WAV through AudioFile:
    /// an empty one at Start and one sized to the time that ran at Stop. The player and the
    /// metadata retriever read that header's byte rate and data size back as a duration. Any file
    /// that is not such a WAV makes them throw IOException.
    /// </summary>
    public enum AudioSource { Default = 0, Mic = 1, VoiceCommunication = 7 }

    public enum OutputFormat { Default = 0, ThreeGpp = 1, Mpeg4 = 2, AacAdts = 6 }

    public enum AudioEncoder { Default = 0, AmrNb = 1, Aac = 3 }

    public enum MediaRecorderError { Unknown = 1, ServerDied = 100 }

    public enum MediaRecorderInfo { Unknown = 1, MaxDurationReached = 800, MaxFilesizeReached = 801 }

    public enum MetadataKey { Duration = 9, Mimetype = 12 }

    /// <summary>Reads the length of an audio file written by MediaRecorder (a PCM WAV file).</summary>
    internal static class AudioFile
    {
        internal static void Write(string path, int sampleRate, int channels, long milliseconds)
        {
            int byteRate = sampleRate * channels * 2;
            long dataSize = milliseconds * byteRate / 1000;
            dataSize -= dataSize % (channels * 2);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray());
                w.Write((int)(36 + dataSize));
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                w.Write((short)1);
                w.Write((short)channels);
                w.Write(sampleRate);
                w.Write(byteRate);
                w.Write((short)(channels * 2));
                w.Write((short)16);
                w.Write("data".ToCharArray());
                w.Write((int)dataSize);
                w.Flush();
                w.BaseStream.SetLength(w.BaseStream.Position + dataSize);
            }
        }

        /// <summary>Duration in milliseconds; throws IOException when the file is not such an audio file.</summary>
        internal static int DurationMs(string path)
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                if (new string(r.ReadChars(4)) != "RIFF")
                {
                    throw new IOException("Not an audio file: " + path);
                }
                r.ReadInt32();
                if (new string(r.ReadChars(4)) != "WAVE")
                {
                    throw new IOException("Not an audio file: " + path);
                }
                int byteRate = 0;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    if (id == "fmt ")
                    {
                        r.ReadBytes(8);
                        byteRate = r.ReadInt32();
                        r.ReadBytes(size - 12);
                    }
                    else if (id == "data" && byteRate > 0)
                    {
                        return (int)(size * 1000L / byteRate);
                    }
                    else
                    {
                        r.BaseStream.Seek(size, SeekOrigin.Current);
                    }
                }
                throw new IOException("No audio data in " + path);
            }
        }
    }

    public class MediaRecorder : Java.Lang.Object
    {
        public interface IOnErrorListener
        {
            void OnError(MediaRecorder mr, MediaRecorderError what, int extra);
        }

        private readonly Stopwatch clock = new Stopwatch();
        private string outputFile;
        private int sampleRate = 8000;
        private int channels = 1;
        private bool prepared;
        private IOnErrorListener errorListener;

        public void SetOnErrorListener(IOnErrorListener listener) => errorListener = listener;

        public void Reset()
        {
            clock.Reset();
            outputFile = null;
            prepared = false;
        }

        /// <summary>
        /// Source, format, encoder and bit rate are ignored here and the file is always WAV, while
        /// Android records in the format and encoder set.
        /// </summary>
        public void SetAudioSource(AudioSource source) { }

        public void SetOutputFormat(OutputFormat format) { }

        public void SetAudioEncoder(AudioEncoder encoder) { }

        public void SetAudioChannels(int numChannels) => channels = numChannels;

        public void SetAudioSamplingRate(int samplingRate) => sampleRate = samplingRate;

        public void SetAudioEncodingBitRate(int bitRate) { }

        public void SetOutputFile(string path) => outputFile = path;

        public void Prepare()
        {
            if (string.IsNullOrEmpty(outputFile))
            {
                throw new InvalidOperationException("MediaRecorder: no output file set");
            }
            prepared = true;
        }

        public void Start()
        {
            if (!prepared)
            {
                throw new InvalidOperationException("MediaRecorder: start called before prepare");
            }
            AudioFile.Write(outputFile, sampleRate, channels, 0);
            clock.Restart();
        }

        public void Pause() => clock.Stop();

        public void Resume() => clock.Start();

        /// <summary>
        /// Ends the recording and writes the audio file, as long as the time recorded. As on a phone, a stop before
        /// any audio has arrived (within 10 ms of the start) throws.
        /// </summary>
        public void Stop()
        {
            clock.Stop();
            if (prepared && clock.ElapsedMilliseconds < 10)
            {
                prepared = false;
                throw new InvalidOperationException("MediaRecorder: stop failed, no audio data received");
            }
            // A Stop with no Prepare before it does nothing here, while Android throws
            // IllegalStateException when stop comes before start.
            if (prepared)
            {
                AudioFile.Write(outputFile, sampleRate, channels, clock.ElapsedMilliseconds);
            }
            prepared = false;
        }

        public void Release() => Reset();
    }

    public class MediaPlayer : Java.Lang.Object
    {
        private readonly Stopwatch clock = new Stopwatch();
        private string dataSource;
        private int startPosition;
        private int duration = -1;
        private Timer endTimer;

        /// <summary>Raised on the UI thread when playback reaches the end.</summary>
        public event EventHandler Completion;

        public void SetDataSource(Android.Content.Context context, Android.Net.Uri uri) => SetDataSource(uri.Path);

        public void SetDataSource(string path) => dataSource = path;

        /// <summary>Reads the file's duration; throws IOException when there is no playable file.</summary>
        public void Prepare()
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                throw new InvalidOperationException("MediaPlayer: prepare called with no data source");
            }
            duration = AudioFile.DurationMs(dataSource);
            startPosition = 0;
            clock.Reset();
        }

        public int Duration => duration;

        public bool IsPlaying => clock.IsRunning;

        public int CurrentPosition => Math.Min(Math.Max(duration, 0), startPosition + (int)clock.ElapsedMilliseconds);

        public void Start()
        {
            if (duration < 0)
            {
                throw new InvalidOperationException("MediaPlayer: start called before prepare");
            }
            if (CurrentPosition >= duration)
            {
                startPosition = 0;
                clock.Reset();
            }
            clock.Start();
            ScheduleEnd();
        }

        public void Pause()
        {
            clock.Stop();
            endTimer?.Dispose();
        }

        public void Stop()
        {
            Pause();
            startPosition = 0;
            clock.Reset();
        }

        public void SeekTo(int msec)
        {
            startPosition = Math.Min(Math.Max(msec, 0), Math.Max(duration, 0));
            bool playing = clock.IsRunning;
            clock.Reset();
            if (playing)
            {
                clock.Start();
                ScheduleEnd();
            }
        }

        public void Reset()
        {
            Stop();
            dataSource = null;
            duration = -1;
        }

        public void Release() => Reset();

        protected override void Dispose(bool disposing)
        {
            endTimer?.Dispose();
            base.Dispose(disposing);
        }

        private void ScheduleEnd()
        {
            endTimer?.Dispose();
            endTimer = new Timer(_ => End(), null, Math.Max(0, duration - CurrentPosition), Timeout.Infinite);
        }

        private void End()
        {
            if (!clock.IsRunning)
            {
                return;
            }
            if (CurrentPosition < duration)
            {
                // The timer fired a little early: wait for the rest.
                ScheduleEnd();
                return;
            }
            clock.Stop();
            startPosition = duration;
            clock.Reset();
            Xamarin.Forms.Platform.Android.UiThread.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }
    }

    public class MediaMetadataRetriever : Java.Lang.Object
    {
        private string dataSource;

        public void SetDataSource(string path) => dataSource = path;

        public string ExtractMetadata(MetadataKey keyCode)
        {
            switch (keyCode)
            {
                case MetadataKey.Duration: return AudioFile.DurationMs(dataSource).ToString();
                case MetadataKey.Mimetype: return "audio/wav";
                default: return null;
            }
        }

        public void Release() => dataSource = null;
    }

    public class MediaScannerConnection : Java.Lang.Object
    {
        public interface IOnScanCompletedListener
        {
            void OnScanCompleted(string path, Android.Net.Uri uri);
        }

        public static void ScanFile(Android.Content.Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
        {
            foreach (var path in paths)
            {
                callback?.OnScanCompleted(path, Android.Net.Uri.FromFile(new Java.IO.File(path)));
            }
        }
    }
}
