namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IntGetMissingResultSectionsResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class IntGetMissingResultSectionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public bool IntGetMissingResultSectionsResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public int[] MissingSections;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=2)]
        public int ErrorCode;
        
        public IntGetMissingResultSectionsResponse() {
        }
        
        public IntGetMissingResultSectionsResponse(bool IntGetMissingResultSectionsResult, int[] MissingSections, int ErrorCode) {
            this.IntGetMissingResultSectionsResult = IntGetMissingResultSectionsResult;
            this.MissingSections = MissingSections;
            this.ErrorCode = ErrorCode;
        }
    }
}
