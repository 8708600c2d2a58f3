namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveyResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public byte[] GetSurveyResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public bool LoginSuccess;
        
        public GetSurveyResponse() {
        }
        
        public GetSurveyResponse(byte[] GetSurveyResult, bool LoginSuccess) {
            this.GetSurveyResult = GetSurveyResult;
            this.LoginSuccess = LoginSuccess;
        }
    }
}
