/*
 * Creates SOAP clients and bindings for a server address. CreateWebService pairs the binding from
 * CreateBinding with that address and always asks for SOAP 1.1; CreateBinding puts a UTF-8 text
 * encoder over an HTTP or HTTPS transport chosen from the address.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using SymeMex.Droid;

namespace CyveNex.WebServices
{
    /// <summary>
    /// Builds the SOAP bindings and clients for a server address: https addresses get an SSL
    /// transport, anything else plain http.
    /// </summary>
    public static class WebServiceSSLHelper
    {
        /// <summary>
        /// 20 × 1024 × 1024 = 20,971,520 bytes, the largest message the transport buffers or
        /// accepts.
        /// </summary>
        const int MAX_MESSAGE_SIZE = 20 * 1024 * 1024;

        public static SyncServiceClient CreateWebService(string url)
        {
            return new SyncServiceClient(CreateBinding(false, url), new EndpointAddress(url));
        }

        public static Binding CreateBinding(bool soap12, string url)
        {
            CustomBinding result = new CustomBinding();
            result.Elements.Add(new TextMessageEncodingBindingElement(soap12 ? MessageVersion.Soap12WSAddressing10 : MessageVersion.Soap11, System.Text.Encoding.UTF8));
            HttpTransportBindingElement transport = url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
            transport.MaxBufferSize = MAX_MESSAGE_SIZE;
            transport.MaxReceivedMessageSize = MAX_MESSAGE_SIZE;
            result.Elements.Add(transport);
            return result;
        }
    }
}
