namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UploadResultsDeviceId2", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class UploadResultsDeviceId2Request {
        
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
        public byte[] contents;
        
        public UploadResultsDeviceId2Request() {
        }
        
        public UploadResultsDeviceId2Request(string PDAuser, string Username, string Password, string DeviceId, string Folder, byte[] contents) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
            this.DeviceId = DeviceId;
            this.Folder = Folder;
            this.contents = contents;
        }
    }
}
