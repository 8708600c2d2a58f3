/*
 * Image size caps, audio kinds, and a contract for logging device info and copying install or
 * upgrade files.
 */
namespace SymeMex
{
    public enum ImageSize
    {
        Small = 640,
        Medium = 1024,
        Large = 1600,
        /// <summary>
        /// Original and None share int.MaxValue, so the two compare equal.
        /// </summary>
        Original = int.MaxValue,
        None = int.MaxValue
    }

    public enum AudioType
    {
        Audio,
        Voice
    }

    public interface ISurveyManager
    {
        void LogDeviceInfo();
        bool CopyInstallFiles();
        bool CopyUpgradeFiles();
    }
}
