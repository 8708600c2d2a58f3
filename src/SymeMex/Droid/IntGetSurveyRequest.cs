namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetSurvey", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetSurveyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Folder;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public string ServerPath;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=4)]
        public string ZipName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=5)]
        public int WebHostVersion;
        
        public IntGetSurveyRequest() {
        }
        
        public IntGetSurveyRequest(string Username, string Password, string Folder, string ServerPath, string ZipName, int WebHostVersion) {
            this.Username = Username;
            this.Password = Password;
            this.Folder = Folder;
            this.ServerPath = ServerPath;
            this.ZipName = ZipName;
            this.WebHostVersion = WebHostVersion;
        }
    }
}
