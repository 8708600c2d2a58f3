namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IsRefNoValid", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class IsRefNoValidRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string refNumber;
        
        public IsRefNoValidRequest() {
        }
        
        public IsRefNoValidRequest(string refNumber) {
            this.refNumber = refNumber;
        }
    }
}
