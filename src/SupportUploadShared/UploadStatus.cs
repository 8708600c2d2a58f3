/*
 * Stages and outcomes of a support upload, from the start through zipping and sending to failure,
 * completion or cancel.
 */
namespace SupportUploadShared
{
    public enum UploadStatus
    {
        UploadNotStarted,
        RefNoOK,
        DataSelected,
        ZipNoSDCard,
        ZipSaveFailed,
        ZipLocationOK,
        ZipOK,
        UploadInProgress,
        UploadFailed,
        UploadCompleted,
        UploadCancelled
    }
}
