namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntUploadResultsWithMetaData", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntUploadResultsWithMetaDataRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string EncryptedPassword;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string UploadId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public string DeviceId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=4)]
        public string SurveyGUI;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=5)]
        public int WebHostVersion;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=6)]
        public byte[] data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=7)]
        public string MetaData;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=8)]
        public int chunk;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=9)]
        public int numchunks;
        
        public IntUploadResultsWithMetaDataRequest() {
        }
        
        public IntUploadResultsWithMetaDataRequest(string Username, string EncryptedPassword, string UploadId, string DeviceId, string SurveyGUI, int WebHostVersion, byte[] data, string MetaData, int chunk, int numchunks) {
            this.Username = Username;
            this.EncryptedPassword = EncryptedPassword;
            this.UploadId = UploadId;
            this.DeviceId = DeviceId;
            this.SurveyGUI = SurveyGUI;
            this.WebHostVersion = WebHostVersion;
            this.data = data;
            this.MetaData = MetaData;
            this.chunk = chunk;
            this.numchunks = numchunks;
        }
    }
}
