namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurvey2", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurvey2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string PDAuser;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public string Folder;
        
        public GetSurvey2Request() {
        }
        
        public GetSurvey2Request(string PDAuser, string Username, string Password, string Folder) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
            this.Folder = Folder;
        }
    }
}
