using System.IO.Compression;
using CyveNex;
using SolvaTix;
using SymeMex.Operations.Services;
using Xunit;

namespace SymeMex.Tests
{
    public class AttachmentTests
    {
        /// <summary>
        /// Gives no files instead of throwing when the attachments folder was never made, so
        /// Assert.Single fails on the count rather than on an exception.
        /// </summary>
        private static string[] Attached(string pattern)
        {
            string folder = Path.Combine(SurveyPhone.Folder, "Attachments");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern) : new string[0];
        }

        [Fact]
        public void CameraPhotoIsResizedListedAndGoesIntoTheUploadZip()
        {
            var phone = SurveyPhone.Start();
            SurveyPhone.ToPageTwo(phone);

            Assert.Contains("Take A Photo", phone.Command("tap Add photo"));
            phone.Command("answer Take A Photo");

            string photo = Assert.Single(Attached("*.jpg"));
            // The longer side must equal the value of ImageSize.Small, whichever way the photo is
            // turned.
            var size = ImageTests.SizeOf(photo);
            Assert.Equal((int)ImageSize.Small, Math.Max(size.Width, size.Height));

            phone.Command("submit");
            // Answer lines end in CRLF. The answer holds only the file name, while attachments.txt
            // holds the full path.
            Assert.Contains("q4: [file]" + Path.GetFileName(photo) + "[/file]\r\n", SurveyPhone.Responses);
            Assert.Equal(photo, File.ReadAllText(Path.Combine(SurveyPhone.Folder, "attachments.txt")).Trim());

            ResultsUploadService.CopyOutResponse(UsersData.Instance.LoggedInUser, SurveyPhone.Folder, FolderHelper.ResponsesFolder);
            string zip = Assert.Single(Directory.GetFiles(FolderHelper.ResponsesFolder, "*.zip"));
            Assert.StartsWith("Site+visit.", Path.GetFileName(zip));
            using (var archive = ZipFile.OpenRead(zip))
            {
                Assert.Contains(archive.Entries, e => e.Name == Path.GetFileName(photo));
                Assert.Contains(archive.Entries, e => e.Name.EndsWith(".txt"));
            }
            phone.Stop();
        }

        [Fact]
        public void PhotoButtonIdEndingInItsSizeGivesThatSizeAndAnEmptyName()
        {
            // Only the size and the name are checked, and the other three outputs are discarded.
            FileSelection.ParseUploadClass("fileupload_photo_large", out _, out _, out _, out string name, out ImageSize size);

            Assert.Equal((ImageSize.Large, ""), (size, name));
        }

        [Fact]
        public void PhotoThatCannotBeTakenLeavesThePageUsable()
        {
            var phone = SurveyPhone.Start();
            SurveyPhone.ToPageTwo(phone);
            phone.Command("tap Add photo");
            // The camera flag is static, so it is set back in finally. Otherwise later tests would
            // start without a camera.
            Plugin.Media.CrossMedia.CameraAvailable = false;
            try
            {
                // The wait message must not stay on screen once the photo cannot be taken.
                Assert.DoesNotContain("Please Wait", phone.Command("answer Take A Photo"));
            }
            finally
            {
                Plugin.Media.CrossMedia.CameraAvailable = true;
                phone.Stop();
            }
        }

        [Fact]
        public void SavedSignatureIsAttachedAndClearingItRemovesItsFile()
        {
            var phone = SurveyPhone.Start();
            SurveyPhone.ToPageTwo(phone);

            phone.Command("tap Save signature");
            string signature = Assert.Single(Attached("Signature*.png"));
            Assert.True(new FileInfo(signature).Length > 0);

            // Clearing must delete the saved file, and the answer then goes out empty.
            phone.Command("tap Clear signature");
            Assert.False(File.Exists(signature));
            phone.Command("submit");
            Assert.Contains("q5: \r\n", SurveyPhone.Responses);
            phone.Stop();
        }

        [Fact]
        public void PlaybackSliderRaisesOneTouchPerGestureAfterRepeatedLayouts()
        {
            TestDevice.Reset();
            var slider = new SymeMex.UI.Slider();
            var renderer = new SymeMex.UI.SliderRenderer(Android.App.Application.Context);
            renderer.SetElement(slider);
            // The renderer is laid out twice before the handler is added. A second layout must not
            // hook the seek bar again, or one gesture would count twice.
            renderer.Layout(0, 0, 100, 10);
            renderer.Layout(0, 0, 200, 10);
            int touches = 0;
            slider.TouchDown += (s, e) => touches++;

            // The event's backing field is read by name. If the name differs, GetField gives null
            // and the call below throws.
            var startTracking = typeof(Android.Widget.SeekBar).GetField("StartTrackingTouch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ((EventHandler<Android.Widget.SeekBar.StartTrackingTouchEventArgs>)startTracking.GetValue(renderer.Control))(renderer.Control, null);

            Assert.Equal(1, touches);
        }

        [Fact]
        public void RecordingOnTheMicrophonePageIsAttachedWithItsLength()
        {
            var phone = SurveyPhone.Start();
            SurveyPhone.ToPageTwo(phone);

            Assert.Contains("[button] Record", phone.Command("tap Record audio"));
            phone.Command("tap buttonRecord");
            phone.Command("wait 2");
            string screen = phone.Command("tap buttonStop");
            // Only the seconds are read, so the minutes must show 00. After a two-second wait the
            // length must be at least 2.
            Assert.True(int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"\.m4a 00:(\d\d)").Groups[1].Value) >= 2);
            Assert.Contains("Page 2 of 2", phone.Command("tap buttonUseFile"));
            phone.Command("submit");

            string recording = File.ReadAllText(Path.Combine(SurveyPhone.Folder, "attachments.txt")).Trim();
            Assert.EndsWith(".m4a", recording);
            Assert.Contains("q6: [file]" + Path.GetFileName(recording) + "[/file]\r\n", SurveyPhone.Responses);
            phone.Stop();
        }

        [Fact]
        public void RecorderThatFailsToStopOrToStartIsNotLeftRecording()
        {
            TestDevice.Reset();
            var audio = new SymeMex.Platform.Droid.AudioService();

            // Stopped at once, before any audio arrived.
            Assert.True(audio.RecordStart());
            audio.RecordFinish();
            Assert.False(audio.IsRecording);

            // Resumed into a folder that is gone.
            audio.SetFilePath(Path.Combine(TestDevice.DataFolder, "gone", "extra.m4a"));
            Assert.False(audio.RecordResumeAt(0));
            // A failed resume must leave the recorder idle, not half started.
            Assert.False(audio.IsRecording);
        }
    }
}
