namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMissingPartsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetMissingPartsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool GetMissingPartsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int[] MissingSections;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public SupportUploadShared.ServerErrorCode ErrorCode;
        
        public GetMissingPartsResponse() {
        }
        
        public GetMissingPartsResponse(bool GetMissingPartsResult, int[] MissingSections, SupportUploadShared.ServerErrorCode ErrorCode) {
            this.GetMissingPartsResult = GetMissingPartsResult;
            this.MissingSections = MissingSections;
            this.ErrorCode = ErrorCode;
        }
    }
}
