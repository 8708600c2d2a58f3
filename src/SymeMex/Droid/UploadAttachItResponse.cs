namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadAttachItResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class UploadAttachItResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int UploadAttachItResult;
        
        public UploadAttachItResponse() {
        }
        
        public UploadAttachItResponse(int UploadAttachItResult) {
            this.UploadAttachItResult = UploadAttachItResult;
        }
    }
}
