namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEncryptionKey", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetEncryptionKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string PDAuser;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Password;
        
        public GetEncryptionKeyRequest() {
        }
        
        public GetEncryptionKeyRequest(string PDAuser, string Username, string Password) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
        }
    }
}
