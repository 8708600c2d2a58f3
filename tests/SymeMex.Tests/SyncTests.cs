/*
 * These tests check sync between the phone and a local survey server whose files live in a folder
 * next to the device's data folder. Each test gets a new server from the constructor, and Dispose
 * stops the phone and then the server. AddSurvey builds a zip holding an .msf file, and optionally
 * a random picture, registers it for bob and deletes the zip. Sync waits until the sync button
 * shows its idle label, taps it and waits for the given text. Most tests then edit the server's
 * files directly, such as surveys.txt, S1.zip or Results, to create withdrawn, broken or
 * already-held cases.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using CyveNex;
using Microsoft.AspNetCore.Builder;
using SolvaTix;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Res = SymeMex.Localisation.Resources;

namespace SymeMex.Tests
{
    /// <summary>Sync against the survey server stand-in: surveys down (whole and in sections), results up, no connection.</summary>
    public sealed class SyncTests : IDisposable
    {
        /// <summary>
        /// The server data sits beside the device data folder, so Reset, which empties only the
        /// device folder, leaves it alone.
        /// </summary>
        private readonly string serverData = TestDevice.DataFolder + "-server";
        private readonly WebApplication server;
        private readonly Phone.Device phone = new Phone.Device { IdleTimeout = TimeSpan.FromSeconds(2) };

        public SyncTests()
        {
            server = LoginTests.StartServer(serverData, "active");
        }

        public void Dispose()
        {
            // The phone stops before the server is disposed.
            phone.Stop();
            ((IDisposable)server).Dispose();
        }

        /// <summary>Offers bob a survey zip holding its .msf file and, when asked, a picture of that many random bytes.</summary>
        private byte[] AddSurvey(string id, string version, string name, int pictureBytes = 0)
        {
            string zip = Path.Combine(serverData, id + "-upload.zip");
            var picture = new byte[pictureBytes];
            // The Random is seeded with the size, so a given size always produces the same bytes.
            // The returned array lets a test compare the downloaded picture.
            new Random(pictureBytes).NextBytes(picture);
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                // The title carries " v" and the version, for example "Customer survey v2". This
                // lets a test tell versions apart from the .msf text.
                using (var msf = new StreamWriter(archive.CreateEntry(id + ".msf").Open()))
                    msf.Write("title: " + name + " v" + version + "\nq1 text Your name?\n");
                if (pictureBytes > 0)
                    using (Stream stream = archive.CreateEntry("picture.jpg").Open())
                        stream.Write(picture);
            }
            SurveyServer.AddSurvey(serverData, "bob", id, version, zip, name);
            File.Delete(zip);
            return picture;
        }

        private string Sync(string shows)
        {
            // The trailing newline matches the whole button line, so the wait ends only when the
            // button shows exactly the Synchronise label.
            phone.WaitFor("[button SyncButton] " + Res.ButtonTextSynchronise + "\n", 15);
            phone.Command("tap " + Res.ButtonTextSynchronise);
            return phone.WaitFor(shows, 20);
        }

        [Fact]
        public void SyncDownloadsNewAndLargeSurveysThenChangedVersionsAndDropsWithdrawnOnes()
        {
            AddSurvey("S1", "1", "Customer survey");
            // The 200000-byte picture makes S2 large enough that it is downloaded in sections.
            byte[] picture = AddSurvey("S2", "1", "Big survey", 200000);
            LoginTests.SetServer(phone, server);
            LoginTests.LogIn(phone, "secret");
            // An empty part file, left by an earlier run whose first section failed, is started again.
            Directory.CreateDirectory(FolderHelper.DownloadFolder);
            // The part file is empty, so S2's download must start its first section again and
            // still end with the full picture.
            File.Create(Path.Combine(FolderHelper.DownloadFolder, "S2.zip1.partial")).Dispose();

            string screen = Sync("[row] Customer survey");

            Assert.Contains("[row] Big survey", screen);
            Assert.Equal(picture, File.ReadAllBytes(Path.Combine(FolderHelper.SurveyFolder, "S2", "picture.jpg")));

            AddSurvey("S1", "2", "Customer survey");
            string list = Path.Combine(serverData, "Users", "bob", "Surveys", "surveys.txt");
            // Dropping the lines that start with "S2|" from bob's surveys.txt withdraws S2. The
            // next sync must then delete its folder from the phone.
            File.WriteAllLines(list, File.ReadAllLines(list).Where(l => !l.StartsWith("S2|")));
            Sync("[row] Customer survey");
            LoginTests.WaitUntil(() => !phone.Command("screen").Contains("Big survey"), 15);

            Assert.Equal("2", FolderHelper.Version(Path.Combine(FolderHelper.SurveyFolder, "S1")));
            Assert.Contains("Customer survey v2", File.ReadAllText(Path.Combine(FolderHelper.SurveyFolder, "S1", "S1.msf")));
            Assert.False(Directory.Exists(Path.Combine(FolderHelper.SurveyFolder, "S2")));

            // A new version that the server cannot hand out leaves the survey as it was.
            AddSurvey("S1", "3", "Customer survey");
            // Version 3 is listed, but its zip is gone from the server, so the download fails. The
            // phone must keep version 2 and its .msf file.
            File.Delete(Path.Combine(serverData, "Users", "bob", "Surveys", "S1.zip"));
            Sync(Res.SyncLabelComplete);
            Assert.Equal("2", FolderHelper.Version(Path.Combine(FolderHelper.SurveyFolder, "S1")));
            Assert.True(File.Exists(Path.Combine(FolderHelper.SurveyFolder, "S1", "S1.msf")));
        }

        [Fact]
        public void ResponsesAreUploadedEncryptedWithTheUsersKeyAndCountedAsUploaded()
        {
            AddSurvey("S1", "1", "Customer survey");
            LoginTests.SetServer(phone, server);
            LoginTests.LogIn(phone, "secret");
            Sync("[row] Customer survey");
            Guid response = Guid.NewGuid();
            const string text = "<ENCRYPT><DATA>***START SURVEY DATA***\nSurvey: Customer survey\nq1: Ann\n";
            File.WriteAllText(Path.Combine(FolderHelper.SurveyFolder, "S1", "responses." + response + ".txt"), text);
            // Another user of the phone, whose responses are sent with her own key.
            using RSA aliceKey = RSA.Create(1024);
            // Alice is added with certificate serial "ALICE" and only the public half of her
            // 1024-bit key. Her results must carry that serial and not bob's.
            UsersData.Instance.AddUser(new User { Id = Guid.NewGuid(), Username = "alice", EncryptedPassword = EncryptRSAPublic.EncryptString2048("pw"),
                Url = UsersData.Instance.LoggedInUser.Url, CertificateSerial = "ALICE", CertificatePublicKey = aliceKey.ToXmlString(false) }, true);
            string alice = Path.Combine(TestDevice.DataFolder, "Users", "alice");
            Directory.CreateDirectory(Path.Combine(alice, "Surveys", "S1"));
            Directory.CreateDirectory(Path.Combine(alice, "Results"));
            File.WriteAllText(Path.Combine(alice, "Surveys", "S1", "responses." + Guid.NewGuid() + ".txt"), text);

            // The server stores each upload as a zip named by the response Guid taken from the
            // file name "responses.<guid>.txt".
            string received = Path.Combine(serverData, "Users", "bob", "Results", response + ".zip");
            Sync("Synchronise");
            LoginTests.WaitUntil(() => File.Exists(received), 20);

            string block;
            using (ZipArchive zip = ZipFile.OpenRead(received))
                block = new StreamReader(zip.GetEntry(response + ".txt").Open()).ReadToEnd();
            string prefix = "<ENCRYPT>" + UsersData.Instance.LoggedInUser.CertificateSerial + "<DATA>";
            Assert.StartsWith(prefix, block);
            using RSA key = RSA.Create();
            key.FromXmlString(File.ReadAllText(Path.Combine(serverData, "Users", "bob", "Key.xml")));
            byte[] cipher = Convert.FromBase64String(block.Substring(prefix.Length));
            // The Base64 text is cut into 128-byte blocks, the block size of a 1024-bit RSA key.
            // Each block is decrypted with PKCS#1 padding and the UTF-8 pieces are joined.
            string plain = string.Concat(cipher.Chunk(128).Select(b => Encoding.UTF8.GetString(key.Decrypt(b, RSAEncryptionPadding.Pkcs1))));
            Assert.Contains("q1: Ann", plain);
            LoginTests.WaitUntil(() => StatsFile.Read().Any(s => s.Type == StatType.Uploaded && s.User == "bob" && s.SurveyName == "Customer survey" && s.Count == 1), 10);
            // After a successful upload, the phone's responses folder must be empty.
            Assert.Empty(Directory.GetFiles(FolderHelper.ResponsesFolder));
            // Alice's response is packed into her own Results folder, not sent under bob's login.
            LoginTests.WaitUntil(() => Directory.GetFiles(Path.Combine(alice, "Results"), "*.zip").Length == 1, 10);
            using (ZipArchive zip = ZipFile.OpenRead(Directory.GetFiles(Path.Combine(alice, "Results"), "*.zip")[0]))
                Assert.StartsWith("<ENCRYPT>ALICE<DATA>", new StreamReader(zip.Entries.Single(e => e.Name.EndsWith(".txt")).Open()).ReadToEnd());

            // The server holds this response already but refuses it now, its survey withdrawn: it stays on the phone.
            Guid again = Guid.NewGuid();
            File.WriteAllText(Path.Combine(FolderHelper.SurveyFolder, "S1", "responses." + again + ".txt"), text);
            // An empty zip under the same Guid makes the server already hold this response.
            // Emptying surveys.txt withdraws S1, so the sync both removes the survey and has the
            // upload refused.
            File.WriteAllText(Path.Combine(serverData, "Users", "bob", "Results", again + ".zip"), "");
            File.WriteAllText(Path.Combine(serverData, "Users", "bob", "Surveys", "surveys.txt"), "");
            Sync("Synchronise");
            LoginTests.WaitUntil(() => !File.Exists(Path.Combine(FolderHelper.SurveyFolder, "S1", "S1.msf")), 20);
            // The refused response stays on the phone as one zip in the responses folder, even
            // though S1 itself is deleted.
            Assert.Single(Directory.GetFiles(FolderHelper.ResponsesFolder, "*" + again + "*.zip"));
        }

        [Fact]
        public void SyncCancelledAsItStartsEndsItsWork()
        {
            LoginTests.SetServer(phone, server);
            LoginTests.LogIn(phone, "secret");
            var sync = Utils.Locator.Sync;
            bool ended = false;
            sync.WorkEnded += (s, e) => ended = true;
            // The cancel runs on the first property change that finds IsSyncRunning true, that is,
            // as soon as the sync starts. WorkEnded must still fire.
            sync.PropertyChanged += (s, e) => { if (sync.IsSyncRunning) sync.CancelCommand.Execute(null); };

            Sync(Res.ButtonTextSynchronise);

            LoginTests.WaitUntil(() => ended, 15);
        }

        [Fact]
        public void SyncStartedAfterACancelIsTheOnlyOneToEndItsWork()
        {
            LoginTests.SetServer(phone, server);
            LoginTests.LogIn(phone, "secret");
            // With the server stopped, neither sync can reach it.
            server.StopAsync().Wait();
            var sync = Utils.Locator.Sync;
            int ended = 0;
            sync.WorkEnded += (s, e) => ended++;
            Task first = null, second = null;
            UiThread.Invoke(() => first = sync.Sync());
            Thread.Sleep(2000);
            // Cancelling and starting the second sync in one UI-thread call means no other UI work
            // runs between them.
            UiThread.Invoke(() => { sync.CancelCommand.Execute(null); second = sync.Sync(); });

            Task.WaitAll(first, second);

            phone.Command("screen");
            // Only the second sync may raise WorkEnded. The cancelled first one must not, so the
            // count is exactly one.
            Assert.Equal(1, ended);
        }

        [Fact]
        public void SyncWithoutConnectionSaysSoInTheSyncLabel()
        {
            LoginTests.SetServer(phone, server);
            LoginTests.LogIn(phone, "secret");
            server.StopAsync().Wait();

            // With the server stopped, the label must show the no-connection text.
            Assert.Contains("[label] " + Res.SyncLabelNoConnection, Sync(Res.SyncLabelNoConnection));
        }
    }
}
