namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ResultsFileDelete", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class ResultsFileDeleteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public System.Guid uploadGuid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string DeviceId;
        
        public ResultsFileDeleteRequest() {
        }
        
        public ResultsFileDeleteRequest(System.Guid uploadGuid, string DeviceId) {
            this.uploadGuid = uploadGuid;
            this.DeviceId = DeviceId;
        }
    }
}
