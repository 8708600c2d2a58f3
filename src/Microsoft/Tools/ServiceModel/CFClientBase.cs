/*
 * Sends typed SOAP requests and turns their replies into typed responses. The constructor builds
 * and opens one channel factory; each call through Send opens a new request channel to the stored
 * address, sends a SOAP 1.1 message and returns a buffered copy of the reply. Faults become
 * CFFaultException, and an unreachable server becomes EndpointNotFoundException.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Microsoft.Tools.ServiceModel {
    /// <summary>
    /// Base of the generated SOAP clients: sends each request as one message over a request channel
    /// built from the binding, and reads the reply body back with the XmlSerializer.
    /// </summary>
    public class CFClientBase<TChannel> where TChannel : class {
        private readonly IChannelFactory<IRequestChannel> _factory;
        private readonly EndpointAddress _remoteAddress;

        /// <summary>
        /// Action and ReplyAction are handed to the message converters in Send and Invoke.
        /// </summary>
        public class CFInvokeInfo {
            public string Action;
            public bool RequestIsWrapped;
            public string ReplyAction;
            public bool ResponseIsWrapped;
        }

        protected CFClientBase(Binding binding, EndpointAddress remoteAddress) {
            _remoteAddress = remoteAddress;
            _factory = binding.BuildChannelFactory<IRequestChannel>(new BindingParameterCollection());
            _factory.Open();
        }

        /// <summary>
        /// The reply body is read into TResp with the XmlSerializer, and the using block then
        /// closes the buffered reply.
        /// </summary>
        protected TResp Invoke<TReq, TResp>(CFInvokeInfo info, TReq request) {
            using (Message reply = Send(info, request)) {
                return (TResp)TypedMessageConverter.Create(typeof(TResp), info.ReplyAction, new XmlSerializerFormatAttribute()).FromMessage(reply);
            }
        }

        /// <summary>
        /// For calls with no result the reply is closed unread.
        /// </summary>
        protected void Invoke<TReq>(CFInvokeInfo info, TReq request) {
            Send(info, request).Close();
        }

        private Message Send<TReq>(CFInvokeInfo info, TReq request) {
            Message message = TypedMessageConverter.Create(typeof(TReq), info.Action, new XmlSerializerFormatAttribute()).ToMessage(request, MessageVersion.Soap11);
            IRequestChannel channel = _factory.CreateChannel(_remoteAddress);
            channel.Open();
            try {
                Message reply = channel.Request(message);
                if (reply.IsFault) {
                    // Reads at most 65,536 bytes of the fault to get its reason text.
                    MessageFault fault = MessageFault.CreateFault(reply, 65536);
                    reply.Close();
                    throw new CFFaultException(fault.Reason.GetMatchingTranslation().Text);
                }
                // The reply is buffered before it is closed and before finally aborts the channel,
                // so the returned message can still be read.
                MessageBuffer buffer = reply.CreateBufferedCopy(int.MaxValue);
                reply.Close();
                return buffer.CreateMessage();
            }
            catch (CommunicationException ex) when (ex.InnerException is System.Net.Http.HttpRequestException) {
                // The server could not be reached: callers tell this apart from other failures.
                throw new EndpointNotFoundException(ex.Message, ex);
            }
            finally {
                channel.Abort();
            }
        }
    }
}
