/*
 * Platform contract for recording to a set file path and playing the result back: recording
 * starts, pauses, resumes, optionally at an insert point, then finishes; the player is
 * initialised, driven and uninitialised; ConcatFiles joins several files into one output.
 */
namespace SymeMex.Platform
{
    public interface IAudioService
    {
        void SetFilePath(string path);
        string GetFilePath();
        double GetFileDuration();

        bool MicrophoneIsAvailable { get; }

        bool RecordingIsPaused { get; }
        bool PlaybackIsPaused { get; }

        int PlayerDuration { get; }
        int PlayerPosition { get; set; }

        bool IsRecording { get; }
        bool IsPlaying { get; }

        bool RecordStart();
        bool RecordPause();
        bool RecordResume();
        bool RecordResumeAt(double insertPoint);
        void RecordFinish();

        void PlayerReset();
        void PlayerInitialise();
        void PlayerUnitialise();

        void PlaybackStart();
        void PlaybackPause();
        void PlaybackResume();
        void PlaybackFinish();

        bool ConcatFiles(string[] audioFiles, string outputFile);

        void EndSession();
    }
}
