namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetMissingResultSections", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetMissingResultSectionsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public string Folder;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public string ResponseId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public int filesize;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=3)]
        public int SectionsCount;
        
        public IntGetMissingResultSectionsRequest() {
        }
        
        public IntGetMissingResultSectionsRequest(string Folder, string ResponseId, int filesize, int SectionsCount) {
            this.Folder = Folder;
            this.ResponseId = ResponseId;
            this.filesize = filesize;
            this.SectionsCount = SectionsCount;
        }
    }
}
