namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadResultsResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class UploadResultsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public bool UploadResultsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public bool LoginSuccess;
        
        public UploadResultsResponse() {
        }
        
        public UploadResultsResponse(bool UploadResultsResult, bool LoginSuccess) {
            this.UploadResultsResult = UploadResultsResult;
            this.LoginSuccess = LoginSuccess;
        }
    }
}
