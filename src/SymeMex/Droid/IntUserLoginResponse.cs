namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntUserLoginResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntUserLoginResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public bool Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public int ErrorCode;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Message;
        
        public IntUserLoginResponse() {
        }
        
        public IntUserLoginResponse(bool Result, int ErrorCode, string Message) {
            this.Result = Result;
            this.ErrorCode = ErrorCode;
            this.Message = Message;
        }
    }
}
