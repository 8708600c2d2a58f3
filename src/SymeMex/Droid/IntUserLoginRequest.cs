namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntUserLogin", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntUserLoginRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string EncryptedPassword;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string DeviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public bool ForceLogin;
        
        public IntUserLoginRequest() {
        }
        
        public IntUserLoginRequest(string Username, string EncryptedPassword, string DeviceId, bool ForceLogin) {
            this.Username = Username;
            this.EncryptedPassword = EncryptedPassword;
            this.DeviceId = DeviceId;
            this.ForceLogin = ForceLogin;
        }
    }
}
