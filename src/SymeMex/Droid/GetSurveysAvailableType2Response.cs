namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveysAvailableType2Response", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveysAvailableType2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int GetSurveysAvailableType2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public NewServiceFileDetails[] filedetails;
        
        public GetSurveysAvailableType2Response() {
        }
        
        public GetSurveysAvailableType2Response(int GetSurveysAvailableType2Result, NewServiceFileDetails[] filedetails) {
            this.GetSurveysAvailableType2Result = GetSurveysAvailableType2Result;
            this.filedetails = filedetails;
        }
    }
}
