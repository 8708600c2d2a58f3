namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEncryptionKeyResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetEncryptionKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int GetEncryptionKeyResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Serial;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string PublicKey;
        
        public GetEncryptionKeyResponse() {
        }
        
        public GetEncryptionKeyResponse(int GetEncryptionKeyResult, string Serial, string PublicKey) {
            this.GetEncryptionKeyResult = GetEncryptionKeyResult;
            this.Serial = Serial;
            this.PublicKey = PublicKey;
        }
    }
}
