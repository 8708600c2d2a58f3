/*
 * Drives the support-log upload against a local server: from Set URL to Export Data to the
 * reference-number page. The constructor clears the server folder, starts the server and seeds two
 * reference numbers; one already has an uploaded zip, so it counts as used. OpenRefNumber must run
 * before the phone is driven. It resets the device, points the support URL at the server, rebuilds
 * the upload client and walks to the reference-number page. Uploaded data is checked by opening
 * the zip the server stores under the reference number.
 */
using System.IO.Compression;
using Microsoft.AspNetCore.Builder;
using SolvaTix;
using Xunit;
using Res = SymeMex.Localisation.Resources;

namespace SymeMex.Tests
{
    /// <summary>Support logs: Set URL, Export Data, choose the data, reference number, upload to the server stand-in.</summary>
    public sealed class SupportTests : IDisposable
    {
        private readonly string serverData = TestDevice.DataFolder + "-server";
        private readonly WebApplication server;
        private readonly Phone.Device phone = new Phone.Device();

        public SupportTests()
        {
            if (Directory.Exists(serverData))
                Directory.Delete(serverData, true);
            server = Server.Program.Start(serverData, "http://127.0.0.1:0");
            // 12345 is free and 777 already has a zip. The tests use them as the valid number and
            // the used number.
            File.WriteAllText(Path.Combine(serverData, "SupportUpload", "RefNumbers.txt"), "12345\n777\n");
            File.WriteAllText(Path.Combine(serverData, "SupportUpload", "777.zip"), "sent before");
        }

        public void Dispose()
        {
            phone.Stop();
            ((IDisposable)server).Dispose();
        }

        private string OpenRefNumber(byte[] extraFile = null, string choice = null)
        {
            string data = TestDevice.Reset();
            if (extraFile != null)
                File.WriteAllBytes(Path.Combine(data, "Big.bin"), extraFile);
            Settings.Instance.DemoMode = false;
            Settings.Instance.SupportUrl = server.Urls.First() + "/SupportUpload.svc";
            Settings.Instance.Save();
            // The upload client is rebuilt after the settings are saved, so it uses the new
            // support URL.
            Utils.Locator.UploadViewModel.CreateSupportUploadClient();
            phone.Start(data);
            phone.Command("tap Set URL");
            phone.Command("tap Export Data");
            phone.Command("tap Start");
            if (choice != null)
                phone.Command("toggle " + choice);
            return phone.Command("tap Next");
        }

        [Fact]
        public void ValidReferenceNumberUploadsTheChosenDataInPartsAndTheServerHoldsTheWholeZip()
        {
            // Three chunks of random data force the upload to go in several parts. The fixed seed
            // gives the same bytes on every run.
            var big = new byte[3 * FileChunking.CHUNK_SIZE];
            new Random(1).NextBytes(big);
            OpenRefNumber(big);

            phone.Command("type txtRefNumber 12345");
            phone.Command("tap Upload");

            Assert.Contains("[label] 100%", phone.WaitFor(Res.SubmitLogStatusComplete, 30));
            string received = Path.Combine(serverData, "SupportUpload", "12345.zip");
            // More than one part on the server shows the zip arrived in pieces. The reassembled
            // entry must still match the original bytes.
            Assert.True(FileChunking.GetFilePartsCount(received) > 1);
            using (ZipArchive zip = ZipFile.OpenRead(received))
            using (var copy = new MemoryStream())
            {
                zip.GetEntry("Big.bin").Open().CopyTo(copy);
                Assert.Equal(big, copy.ToArray());
                Assert.Contains("BOARD {", new StreamReader(zip.GetEntry("SystemLog.txt").Open()).ReadToEnd());
            }
        }

        [Fact]
        public void LeavingThePageWhileTheUploadRunsKeepsItsData()
        {
            var big = new byte[3 * FileChunking.CHUNK_SIZE];
            new Random(2).NextBytes(big);
            OpenRefNumber(big);
            // A short idle timeout lets back be pressed while the upload is still running.
            phone.IdleTimeout = TimeSpan.FromSeconds(0.5);
            phone.Command("type txtRefNumber 12345");
            phone.Command("tap Upload");

            phone.Command("back");

            // The zip must still reach the server within 30 seconds after the page is left.
            LoginTests.WaitUntil(() => File.Exists(Path.Combine(serverData, "SupportUpload", "12345.zip")), 30);
        }

        [Fact]
        public void ReferenceNumberFieldCanBeClearedToNull()
        {
            // The length validator must let the text be set to null without replacing it.
            var entry = new Xamarin.Forms.Entry { Text = "12345", Behaviors = { new SymeMex.UI.EntryLengthValidatorBehavior { MaxLength = 10 } } };

            entry.Text = null;

            Assert.Null(entry.Text);
        }

        [Fact]
        public void UnknownUsedAndEmptyReferenceNumbersAreRefusedWithTheirMessages()
        {
            OpenRefNumber();

            phone.Command("type txtRefNumber 999");
            Assert.Contains(Res.SubmitLogDialogWrongRefNumber, phone.Command("tap Upload"));
            phone.Command("answer " + Res.SubmitLogDialogOKButton);
            phone.Command("type txtRefNumber 777");
            Assert.Contains(Res.SubmitLogDialogRefNoUsed, phone.Command("tap Upload"));
            phone.Command("answer " + Res.SubmitLogDialogOKButton);
            // Tapping Upload again without typing a new number gets the wrong-number message.
            Assert.Contains(Res.SubmitLogDialogWrongRefNumber, phone.Command("tap Upload"));
            phone.Command("answer " + Res.SubmitLogDialogOKButton);

            ((IDisposable)server).Dispose();
            // With the server gone, a valid number gets the no-connection message, and OK returns
            // to the reference-number page.
            phone.Command("type txtRefNumber 12345");
            Assert.Contains(Res.SubmitLogDialogNoConnection, phone.Command("tap Upload"));
            Assert.Contains("== " + Res.EnterRefNumberScreenTitle + " ==", phone.Command("answer " + Res.SubmitLogDialogOKButton));
        }

        [Fact]
        public void UploadCutOffByTheServerEndsFailed()
        {
            OpenRefNumber();
            var upload = Utils.Locator.UploadViewModel;
            upload.RefNumber = "12345";
            ((IDisposable)server).Dispose();

            // The upload is started directly on the view model, with the server already disposed.
            upload.UploadFiles(true, false, false);

            phone.Command("screen");
            Assert.Equal(SupportUploadShared.UploadStatus.UploadFailed, upload.UploadStatus);
        }

        [Fact]
        public void LogsOnlyUploadHoldsTheTextLogsAndNotTheOtherFiles()
        {
            // Toggling SelectLogs on the choice page sends only the text logs. The extra file and
            // any HTML export must be left out of the zip.
            OpenRefNumber(new byte[10], "SelectLogs");
            phone.Command("type txtRefNumber 12345");
            phone.Command("tap Upload");
            phone.WaitFor(Res.SubmitLogStatusComplete, 30);

            using ZipArchive zip = ZipFile.OpenRead(Path.Combine(serverData, "SupportUpload", "12345.zip"));
            Assert.Contains(zip.Entries, e => e.FullName == "SystemLog.txt");
            Assert.DoesNotContain(zip.Entries, e => e.FullName.EndsWith("Big.bin") || e.FullName.EndsWith(".html"));
        }
    }
}
