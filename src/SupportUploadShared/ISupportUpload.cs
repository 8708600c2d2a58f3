using System.ServiceModel;

namespace SupportUploadShared
{
    [ServiceContract]
    public interface ISupportUpload
    {
        // return true if refNumber exists and is 1st use AND NumberOfParts greater than 0 
        [OperationContract]
        bool IsRefNoValid(string refNumber, out ServerErrorCode ErrorCode);

        /// <summary>
        /// The server compares filesize and SectionsCount against the parts it holds and returns
        /// the missing part numbers. The client resends only those.
        /// </summary>
        [OperationContract]
        bool GetMissingParts(string refNumber, int filesize, int SectionsCount, out int[] MissingSections, out ServerErrorCode ErrorCode);

        /// <summary>
        /// The result comes back through ErrorCode. The client-side contract returns the same code
        /// as the reply value named ErrorCode, so both shapes must stay in step.
        /// </summary>
        [OperationContract]
        void DoUpload(string refNumber, byte[] data, int part, int numberOfParts, out ServerErrorCode ErrorCode);
    }
}
