/*
 * A communication exception that carries a fault message string, which cannot change after
 * construction; Preserve keeps every member through Android linking.
 */
using Android.Runtime;
using System.ServiceModel;

namespace Microsoft.Tools.ServiceModel {
    [Preserve(AllMembers = true)]
    public class CFFaultException : CommunicationException {
        private string _faultMessage;

        public CFFaultException(string faultMessage) {
            _faultMessage = faultMessage;
        }

        public string FaultMessage { get { return _faultMessage; } }
    }
}
