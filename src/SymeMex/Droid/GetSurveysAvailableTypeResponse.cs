namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveysAvailableTypeResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveysAvailableTypeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public ServiceFileDetails[] GetSurveysAvailableTypeResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public bool LoginSuccess;
        
        public GetSurveysAvailableTypeResponse() {
        }
        
        public GetSurveysAvailableTypeResponse(ServiceFileDetails[] GetSurveysAvailableTypeResult, bool LoginSuccess) {
            this.GetSurveysAvailableTypeResult = GetSurveysAvailableTypeResult;
            this.LoginSuccess = LoginSuccess;
        }
    }
}
