namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadResultsDeviceId2Response", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class UploadResultsDeviceId2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int UploadResultsDeviceId2Result;
        
        public UploadResultsDeviceId2Response() {
        }
        
        public UploadResultsDeviceId2Response(int UploadResultsDeviceId2Result) {
            this.UploadResultsDeviceId2Result = UploadResultsDeviceId2Result;
        }
    }
}
