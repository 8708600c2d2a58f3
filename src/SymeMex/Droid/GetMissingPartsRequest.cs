namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMissingParts", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetMissingPartsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string refNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int filesize;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public int SectionsCount;
        
        public GetMissingPartsRequest() {
        }
        
        public GetMissingPartsRequest(string refNumber, int filesize, int SectionsCount) {
            this.refNumber = refNumber;
            this.filesize = filesize;
            this.SectionsCount = SectionsCount;
        }
    }
}
