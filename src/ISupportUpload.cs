using System.CodeDom.Compiler;
using System.ServiceModel;
using SymeMex.Droid;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName = "ISupportUpload")]
public interface ISupportUpload
{
    [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ISupportUpload/IsRefNoValid", ReplyAction = "http://tempuri.org/ISupportUpload/IsRefNoValidResponse")]
    IsRefNoValidResponse IsRefNoValid(IsRefNoValidRequest request);

    [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ISupportUpload/GetMissingParts", ReplyAction = "http://tempuri.org/ISupportUpload/GetMissingPartsResponse")]
    GetMissingPartsResponse GetMissingParts(GetMissingPartsRequest request);

    [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/ISupportUpload/DoUpload", ReplyAction = "http://tempuri.org/ISupportUpload/DoUploadResponse")]
    [return: System.ServiceModel.MessageParameterAttribute(Name = "ErrorCode")]
    SupportUploadShared.ServerErrorCode DoUpload(string refNumber, byte[] data, int part, int numberOfParts);
}
