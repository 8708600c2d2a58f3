namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveySection", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveySectionRequest {
        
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
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=5)]
        public string Version;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=6)]
        public int Start;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=7)]
        public int Length;
        
        public GetSurveySectionRequest() {
        }
        
        public GetSurveySectionRequest(string PDAuser, string Username, string Password, string Folder, string ZipName, string Version, int Start, int Length) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
            this.Folder = Folder;
            this.ZipName = ZipName;
            this.Version = Version;
            this.Start = Start;
            this.Length = Length;
        }
    }
}
