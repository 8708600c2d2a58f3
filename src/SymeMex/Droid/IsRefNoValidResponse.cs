namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IsRefNoValidResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class IsRefNoValidResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool IsRefNoValidResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public SupportUploadShared.ServerErrorCode ErrorCode;
        
        public IsRefNoValidResponse() {
        }
        
        public IsRefNoValidResponse(bool IsRefNoValidResult, SupportUploadShared.ServerErrorCode ErrorCode) {
            this.IsRefNoValidResult = IsRefNoValidResult;
            this.ErrorCode = ErrorCode;
        }
    }
}
