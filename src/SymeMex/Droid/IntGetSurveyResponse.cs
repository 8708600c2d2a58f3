namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetSurveyResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetSurveyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int IntGetSurveyResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public byte[] bfile;
        
        public IntGetSurveyResponse() {
        }
        
        public IntGetSurveyResponse(int IntGetSurveyResult, byte[] bfile) {
            this.IntGetSurveyResult = IntGetSurveyResult;
            this.bfile = bfile;
        }
    }
}
