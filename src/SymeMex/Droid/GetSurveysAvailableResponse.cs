namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveysAvailableResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveysAvailableResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public ServiceFileDetails[] GetSurveysAvailableResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public bool LoginSuccess;
        
        public GetSurveysAvailableResponse() {
        }
        
        public GetSurveysAvailableResponse(ServiceFileDetails[] GetSurveysAvailableResult, bool LoginSuccess) {
            this.GetSurveysAvailableResult = GetSurveysAvailableResult;
            this.LoginSuccess = LoginSuccess;
        }
    }
}
