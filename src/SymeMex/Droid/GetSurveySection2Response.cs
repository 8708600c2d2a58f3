namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveySection2Response", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveySection2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int GetSurveySection2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public byte[] bfile;
        
        public GetSurveySection2Response() {
        }
        
        public GetSurveySection2Response(int GetSurveySection2Result, byte[] bfile) {
            this.GetSurveySection2Result = GetSurveySection2Result;
            this.bfile = bfile;
        }
    }
}
