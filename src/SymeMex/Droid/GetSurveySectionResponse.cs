namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveySectionResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveySectionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public byte[] GetSurveySectionResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public bool LoginSuccess;
        
        public GetSurveySectionResponse() {
        }
        
        public GetSurveySectionResponse(byte[] GetSurveySectionResult, bool LoginSuccess) {
            this.GetSurveySectionResult = GetSurveySectionResult;
            this.LoginSuccess = LoginSuccess;
        }
    }
}
