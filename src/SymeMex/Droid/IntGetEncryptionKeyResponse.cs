namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetEncryptionKeyResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetEncryptionKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public int IntGetEncryptionKeyResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Serial;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string PublicKey;
        
        public IntGetEncryptionKeyResponse() {
        }
        
        public IntGetEncryptionKeyResponse(int IntGetEncryptionKeyResult, string Serial, string PublicKey) {
            this.IntGetEncryptionKeyResult = IntGetEncryptionKeyResult;
            this.Serial = Serial;
            this.PublicKey = PublicKey;
        }
    }
}
