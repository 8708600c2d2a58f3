using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace SupportUploadShared
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ServerErrorCode", Namespace = "http://schemas.datacontract.org/2004/07/SupportUploadShared")]
    public enum ServerErrorCode
    {
        [EnumMember]
        NoError,
        [EnumMember]
        RefNoValid,
        [EnumMember]
        RefNoInvalid,  // OR not 1st use
        [EnumMember]
        RefNoUsed,
        [EnumMember]
        DecryptError,
        [EnumMember]
        IsDuplicate,  // Duplicate part number
        [EnumMember]
        FileWriteError,
        [EnumMember]
        FileUploadError,
        [EnumMember]
        PartialSuccess, // Upload was partially successfull
        [EnumMember]
        Success,
        [EnumMember]
        UnknownError,
        [EnumMember]
        ConnectionError
    }
}
