/*
 * Checks that AppData.Network.CheckConnection reports a server address as reachable only while a
 * local TCP listener is open on its port.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SymeMex.Tests
{
    /// <summary>
    /// The Android platform services as the app reaches them through AppData.
    /// </summary>
    public class PlatformTests
    {
        public PlatformTests()
        {
            TestDevice.Reset();
        }

        [Fact]
        public void ServerUrlIsReachableOnlyWhileSomethingListensThere()
        {
            // Port 0 lets the OS choose a free port, which is read back from the listener's
            // endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/CyveNexServer/WebServiceSurveys.asmx";

            Assert.True(AppData.Network.CheckConnection(url));
            listener.Stop();
            Assert.False(AppData.Network.CheckConnection(url));
        }
    }
}
