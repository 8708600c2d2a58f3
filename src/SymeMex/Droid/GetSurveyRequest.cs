namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurvey", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string PDAuser;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public string Folder;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=4)]
        public string ZipName;
        
        public GetSurveyRequest() {
        }
        
        public GetSurveyRequest(string PDAuser, string Username, string Password, string Folder, string ZipName) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
            this.Folder = Folder;
            this.ZipName = ZipName;
        }
    }
}
