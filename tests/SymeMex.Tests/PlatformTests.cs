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
        public void RecordingIsAsLongAsTheTimeRecordedLessPauses()
        {
            var audio = AppData.AudioService;

            Assert.True(audio.RecordStart());
            Thread.Sleep(400);
            Assert.True(audio.RecordPause());
            Thread.Sleep(500);
            Assert.True(audio.RecordResume());
            Thread.Sleep(400);
            audio.RecordFinish();

            Assert.True(File.Exists(audio.GetFilePath()));
            Assert.InRange(audio.GetFileDuration(), 750, 1250);
            Assert.InRange(audio.PlayerDuration, 750, 1250);
        }

        [Fact]
        public void ServerUrlIsReachableOnlyWhileSomethingListensThere()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/CyveNexServer/WebServiceSurveys.asmx";

            Assert.True(AppData.Network.CheckConnection(url));
            listener.Stop();
            Assert.False(AppData.Network.CheckConnection(url));
        }
    }
}
