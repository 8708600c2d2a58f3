namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSurveysAvailableType2", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetSurveysAvailableType2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string PDAuser;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string Username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public string Password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public int SurveyType;
        
        public GetSurveysAvailableType2Request() {
        }
        
        public GetSurveysAvailableType2Request(string PDAuser, string Username, string Password, int SurveyType) {
            this.PDAuser = PDAuser;
            this.Username = Username;
            this.Password = Password;
            this.SurveyType = SurveyType;
        }
    }
}
