namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetEncryptionKey", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetEncryptionKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string EncryptedPassword;
        
        public IntGetEncryptionKeyRequest() {
        }
        
        public IntGetEncryptionKeyRequest(string Username, string EncryptedPassword) {
            this.Username = Username;
            this.EncryptedPassword = EncryptedPassword;
        }
    }
}
