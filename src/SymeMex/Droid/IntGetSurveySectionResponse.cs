namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetSurveySectionResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetSurveySectionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int IntGetSurveySectionResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public byte[] bfile;
        
        public IntGetSurveySectionResponse() {
        }
        
        public IntGetSurveySectionResponse(int IntGetSurveySectionResult, byte[] bfile) {
            this.IntGetSurveySectionResult = IntGetSurveySectionResult;
            this.bfile = bfile;
        }
    }
}
