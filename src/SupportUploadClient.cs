using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using SupportUploadShared;
using SymeMex.Droid;


[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[DebuggerStepThroughAttribute()]
public class SupportUploadClient : System.ServiceModel.ClientBase<ISupportUpload>, ISupportUpload {
    
    public SupportUploadClient() {
    }
    
    public SupportUploadClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    IsRefNoValidResponse ISupportUpload.IsRefNoValid(IsRefNoValidRequest request) {
        return base.Channel.IsRefNoValid(request);
    }
    
    public bool IsRefNoValid(string refNumber, out SupportUploadShared.ServerErrorCode ErrorCode) {
        IsRefNoValidRequest inValue = new IsRefNoValidRequest();
        inValue.refNumber = refNumber;
        IsRefNoValidResponse retVal = ((ISupportUpload)(this)).IsRefNoValid(inValue);
        ErrorCode = retVal.ErrorCode;
        return retVal.IsRefNoValidResult;
    }
    
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    GetMissingPartsResponse ISupportUpload.GetMissingParts(GetMissingPartsRequest request) {
        return base.Channel.GetMissingParts(request);
    }
    
    public bool GetMissingParts(string refNumber, int filesize, int SectionsCount, out int[] MissingSections, out SupportUploadShared.ServerErrorCode ErrorCode) {
        GetMissingPartsRequest inValue = new GetMissingPartsRequest();
        inValue.refNumber = refNumber;
        inValue.filesize = filesize;
        inValue.SectionsCount = SectionsCount;
        GetMissingPartsResponse retVal = ((ISupportUpload)(this)).GetMissingParts(inValue);
        MissingSections = retVal.MissingSections;
        ErrorCode = retVal.ErrorCode;
        return retVal.GetMissingPartsResult;
    }
    
    public SupportUploadShared.ServerErrorCode DoUpload(string refNumber, byte[] data, int part, int numberOfParts) {
        return base.Channel.DoUpload(refNumber, data, part, numberOfParts);
    }
}
