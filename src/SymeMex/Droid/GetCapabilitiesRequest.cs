namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCapabilities", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetCapabilitiesRequest {
        
        public GetCapabilitiesRequest() {
        }
    }
}
