namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntUserLogoutResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntUserLogoutResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public bool Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public int ErrorCode;
        
        public IntUserLogoutResponse() {
        }
        
        public IntUserLogoutResponse(bool Result, int ErrorCode) {
            this.Result = Result;
            this.ErrorCode = ErrorCode;
        }
    }
}
