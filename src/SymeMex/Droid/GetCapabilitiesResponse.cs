namespace SymeMex.Droid {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCapabilitiesResponse", WrapperNamespace="http://www.talvefen.com/", IsWrapped=true)]
    public class GetCapabilitiesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=0)]
        public CyveNex.WebServices.ServerCapability[] capabilities;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.talvefen.com/", Order=1)]
        public int ErrorCode;
        
        public GetCapabilitiesResponse() {
        }
        
        public GetCapabilitiesResponse(CyveNex.WebServices.ServerCapability[] capabilities, int ErrorCode) {
            this.capabilities = capabilities;
            this.ErrorCode = ErrorCode;
        }
    }
}
