namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntUploadResults", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntUploadResultsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string EncryptedPassword;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string DeviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public string SurveyGUI;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=4)]
        public int WebHostVersion;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=5)]
        public byte[] data;
        
        public IntUploadResultsRequest() {
        }
        
        public IntUploadResultsRequest(string Username, string EncryptedPassword, string DeviceId, string SurveyGUI, int WebHostVersion, byte[] data) {
            this.Username = Username;
            this.EncryptedPassword = EncryptedPassword;
            this.DeviceId = DeviceId;
            this.SurveyGUI = SurveyGUI;
            this.WebHostVersion = WebHostVersion;
            this.data = data;
        }
    }
}
