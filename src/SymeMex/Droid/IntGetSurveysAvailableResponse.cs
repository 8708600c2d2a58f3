namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetSurveysAvailableResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetSurveysAvailableResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int ErrorCode;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public SurveyInfo[] filedetails;
        
        public IntGetSurveysAvailableResponse() {
        }
        
        public IntGetSurveysAvailableResponse(int ErrorCode, SurveyInfo[] filedetails) {
            this.ErrorCode = ErrorCode;
            this.filedetails = filedetails;
        }
    }
}
