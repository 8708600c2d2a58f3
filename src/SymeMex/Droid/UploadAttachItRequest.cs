namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadAttachIt", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class UploadAttachItRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string PDAuser;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public string DeviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=4)]
        public string Folder;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=5)]
        public string SurveyId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=6)]
        public int nType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=7)]
        public byte[] contents;
        
        public UploadAttachItRequest() {
        }
        
        public UploadAttachItRequest(string PDAuser, string Username, string Password, string DeviceId, string Folder, string SurveyId, int nType, byte[] contents) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
            this.DeviceId = DeviceId;
            this.Folder = Folder;
            this.SurveyId = SurveyId;
            this.nType = nType;
            this.contents = contents;
        }
    }
}
