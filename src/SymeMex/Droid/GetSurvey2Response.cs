namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurvey2Response", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurvey2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int GetSurvey2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public byte[] bfile;
        
        public GetSurvey2Response() {
        }
        
        public GetSurvey2Response(int GetSurvey2Result, byte[] bfile) {
            this.GetSurvey2Result = GetSurvey2Result;
            this.bfile = bfile;
        }
    }
}
