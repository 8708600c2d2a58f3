namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntUserLogout", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntUserLogoutRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string EncryptedPassword;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string DeviceId;
        
        public IntUserLogoutRequest() {
        }
        
        public IntUserLogoutRequest(string Username, string EncryptedPassword, string DeviceId) {
            this.Username = Username;
            this.EncryptedPassword = EncryptedPassword;
            this.DeviceId = DeviceId;
        }
    }
}
