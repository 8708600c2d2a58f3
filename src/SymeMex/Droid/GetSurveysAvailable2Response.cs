namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveysAvailable2Response", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveysAvailable2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int GetSurveysAvailable2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public NewServiceFileDetails[] filedetails;
        
        public GetSurveysAvailable2Response() {
        }
        
        public GetSurveysAvailable2Response(int GetSurveysAvailable2Result, NewServiceFileDetails[] filedetails) {
            this.GetSurveysAvailable2Result = GetSurveysAvailable2Result;
            this.filedetails = filedetails;
        }
    }
}
