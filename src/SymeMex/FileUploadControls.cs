/*
 * Turns an upload button id into field details, attaches the chosen file to the survey, and
 * updates the page to show it. The single-argument ParseUploadClass splits a button id into
 * action, type, size and name, and stores the result in Survey.MediaData. The two-argument
 * AttachFileToSurvey reads that stored record back, so the parse for a button has to happen before
 * the attach. The attach records the file path in Survey.Attachments under the field id. It then
 * builds one JavaScript string that sets the field value, adds a Remove button and shows a
 * thumbnail or a label, and runs it in the page. ImageResizeAndCopy writes the file to its new
 * path, resized when possible and copied unchanged otherwise.
 */
using SolvaTix;
using System;
using System.IO;

namespace SymeMex
{

    /// <summary>
    /// Holds the parsed details of one upload button. Dispose has no body, so a using block around
    /// it releases nothing.
    /// </summary>
    public class MediaData : IDisposable
    {
        public UploadType TypeOfUpload { get; set; }
        public SourceType Source { get; set; }
        public string FieldId { get; set; }
        public ImageSize ImageSize { get; set; }
        public string ButtonId { get; set; }
        public MediaClickOptions Action { get; set; }
        public String FieldName { get; set; }

        public void Dispose()
        {

        }
    }


    public static class FileSelection
    {
        #region Photo uploads

        /// <summary>
        /// Parses the button id and stores the result as the survey's current MediaData, replacing
        /// any earlier one; Source is not set and keeps its default.
        /// </summary>
        internal static void ParseUploadClass(string selection)
        {
            SolvaTix.MediaClickOptions action;
            UploadType type;
            string id;
            string name;
            ImageSize imageSize;

            FileSelection.ParseUploadClass(selection, out action, out type, out id, out name, out imageSize);

            MediaData mediaData = new MediaData()
            {
                ButtonId = selection,
                TypeOfUpload = type,
                FieldId = id,
                FieldName = name,
                ImageSize = imageSize,
                Action = action
            };

            // AttachFileToSurvey(filepath, thumbnailHeight) reads this record later to learn which
            // field and button the file belongs to.
            SolvaTix.Utils.Locator.Survey.MediaData = mediaData;
        }

        /// <summary>
        /// Button ids look like action_type_[size_]name. For example, "fileupload_photo_medium_q1"
        /// gives Upload, Photo, Medium, name "q1" and id "q1_1". With fewer than three pieces, the
        /// defaults remain and id and name stay empty; a photo id that ends with its size gives an
        /// empty name. An unknown action or type falls back to Upload or Photo.
        /// </summary>
        public static void ParseUploadClass(string selection, out MediaClickOptions action, out UploadType type, out string id, out string name, out ImageSize imageSize)
        {
            action = MediaClickOptions.Upload;
            type = UploadType.Photo;
            name = string.Empty;
            id = string.Empty;
            imageSize = ImageSize.Medium;
            // Pieces come from splitting on '_', so no piece can itself contain an underscore.
            string[] pieces = selection.Split('_');

            // Ids with fewer than three pieces, such as "fileupload_photo", return the defaults
            // set above unchanged.
            if (pieces.Length >= 3)
            {
                // The action is the StringValue text of the option (fileupload, filedelete, signaturesave).
                action = Array.Find((MediaClickOptions[])Enum.GetValues(typeof(MediaClickOptions)), o => o.GetStringValue() == pieces[0]);
                // TryParse ignores case, so "PHOTO" also matches, and it also accepts a numeric
                // string such as "2". On failure it writes the default value into type, which is
                // why Photo is assigned again.
                if (!Enum.TryParse<UploadType>(pieces[1], true, out type))
                {
                    type = UploadType.Photo;
                }

                if (type == UploadType.Photo)
                {
                    // For photos the third piece may be a size or the name. "fileupload_photo_q1"
                    // fails the size parse, so name becomes "q1" and the size stays Medium.
                    if (Enum.TryParse<ImageSize>(pieces[2], true, out imageSize))
                    {
                        // Any pieces after the fourth are dropped, so
                        // "fileupload_photo_small_q1_x" still gives the name "q1".
                        name = pieces.Length > 3 ? pieces[3] : string.Empty;
                    }
                    else
                    {
                        // A failed TryParse leaves the enum's default value in imageSize, so
                        // Medium has to be set again here.
                        imageSize = ImageSize.Medium;
                        name = pieces[2];
                    }
                }
                else
                {
                    name = pieces[2];
                }
                if (name.EndsWith("_1"))
                {
                    id = name;
                    name = id.Replace("_1", "");
                }
                else
                {
                    // The field id is the name plus "_1", so name "q1" gives field id "q1_1",
                    // which is the key used in Attachments and the element id the page script
                    // looks up.
                    id = name + "_1";
                }
            }
        }

        public static void ImageResizeAndCopy(string originalPath, string newPath, ImageSize imageSize, out int thumbheight)
        {
            // The out height is set to zero here, and nothing later in this method changes it.
            thumbheight = 0;
            try
            {
                using (SolvaTix.Image image = new SolvaTix.Image())
                {
                    // The numeric value of the ImageSize member is passed as the target size.
                    bool resized = image.ResizeAndSave(originalPath, (int)imageSize, newPath);
                    if (resized)
                    {
                        DrabeTor.Info("Resized and saved image (new size: " + imageSize.ToString() + " ) to " + newPath);

                    }
                    else
                    {
                        // When no resize happens, the original is copied unchanged, overwriting
                        // any file already at newPath.
                        File.Copy(originalPath, newPath, true);
                        DrabeTor.Info("Copied image from " + originalPath + " to " + newPath);
                    }

                }
            }
            catch (System.Exception ex)
            {
                //catch exceptionn and make sure copy takes place
                DrabeTor.Error("Exception whilst resizing image", ex);
                // Any exception during the resize still ends in a plain copy; if this copy throws
                // too, that exception is not caught here.
                File.Copy(originalPath, newPath, true);
            }


        }

        public static void AttachFileToSurvey(string filepath, int thumbnailHeight)
        {
            // Uses the record stored by the single-argument ParseUploadClass, so that call must
            // already have run for this button.
            AttachFileToSurvey(filepath, SolvaTix.Utils.Locator.Survey.MediaData.TypeOfUpload, SolvaTix.Utils.Locator.Survey.MediaData.FieldId,
                                        SolvaTix.Utils.Locator.Survey.MediaData.FieldName, SolvaTix.Utils.Locator.Survey.MediaData.ButtonId, thumbnailHeight);
        }

        public static void AttachFileToSurvey(string filepath, UploadType type, string id, string name, string buttonId, int thumbnailHeight)
        {

            bool success = false;
            string url = string.Empty;

            // A field that already has an attachment gets its old file deleted and its path
            // replaced. This branch does not check that the new file exists.
            if (SolvaTix.Utils.Locator.Survey.Attachments.ContainsKey(id))
            {
                string oldpath = SolvaTix.Utils.Locator.Survey.Attachments[id];
                DrabeTor.Info("Updated attachment for field " + id + " from " + oldpath + "to " + filepath);
                try
                {
                    File.Delete(oldpath);
                    SolvaTix.Utils.Locator.Survey.Attachments[id] = filepath;
                    // If the delete throws, success stays false and the mapping keeps the old
                    // path. url stays empty, so no script runs.
                    success = true;
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Could not delete old attachment for " + id + ": " + oldpath + " - exception is ", ex);
                }
            }
            else if (!File.Exists(filepath))
            {
                DrabeTor.Info("Could not find file for id: " + id);
                // Leaving success false means only this alert is sent to the page.
                url = "alert('file not found'); "; ;
                success = false;

            }
            else
            {
                SolvaTix.Utils.Locator.Survey.Attachments.Add(id, filepath);
                DrabeTor.Info("Added " + filepath + " to attachments list for id " + id);
                success = true;
            }

            if (success)
            {
                // The field value becomes the file name wrapped in [file]...[/file]. Every id and
                // path is escaped because it sits inside a single-quoted JS string.
                url = "var ctrl = document.getElementById('" + EscapeJsString(id) + "'); if (ctrl) { ctrl.value = '[file]" + EscapeJsString(Path.GetFileName(filepath)) + "[/file]'; } ";
                url += "else { alert('ctrl not found: id is " + EscapeJsString(id) + "' ); } ";

                url += "var button = document.getElementById('" + EscapeJsString(buttonId) + "'); ";

                url += "var parent = button.parentNode; ";
                // send a remove button next to the selector
                string removebuttonID = SolvaTix.EnumHandler.GetStringValue(MediaClickOptions.Remove) + "_" + type.ToString().ToLower() + "_" + name; ;
                url += "var btnRemove = document.getElementById('" + EscapeJsString(removebuttonID) + "'); ";
                // The Remove button is created only when no element has that id, so attaching
                // again to the same field does not add a second one.
                url += "if (btnRemove == null) { ";
                url += "btnRemove = document.createElement('input'); ";
                url += "btnRemove.setAttribute('type', 'button'); ";
                url += "btnRemove.setAttribute('value', 'Remove'); ";
                url += "btnRemove.setAttribute('style', 'margin-left:20px'); ";
                url += "btnRemove.setAttribute('id', '" + EscapeJsString(removebuttonID) + "'); ";
                url += "btnRemove.setAttribute('onclick', " + SolvaTix.Utils.Locator.Survey.MediaCall(MediaClickOptions.Remove, type.ToString().ToLower(), name) + ");";
                url += "parent.insertBefore(btnRemove, button.nextSibling); ";
                url += "} ";

                // Photo, Video, Signature and any type not listed reach the thumbnail branch; only
                // Audio and Voice get a text label.
                switch (type)
                {
                    case UploadType.Photo:
                    case UploadType.Video:
                    case UploadType.Signature:
                    default:
                        // create a thumbnail which overwrites the existing image
                        url += "var oldImg = document.getElementById('" + EscapeJsString(name) + "_thumbnail'); ";
                        url += "if (oldImg) { oldImg.parentNode.removeChild(oldImg); } ";

                        url += "var oImg = document.createElement('img'); ";
                        url += "oImg.setAttribute('id', '" + EscapeJsString(name) + "_thumbnail'); ";
                        // Backslashes become forward slashes so that a Windows-style path still
                        // forms a valid file URL.
                        url += "oImg.setAttribute('src', 'file://" + EscapeJsString(filepath.Replace("\\", "/")) + "'); ";
                        url += "oImg.setAttribute('width', '50px'); ";
                        url += "oImg.style.width='50px'; ";
                        // The width is always 50px; the height is set only when the caller passes
                        // a positive value, so with 0 the image keeps its natural height.
                        if (thumbnailHeight > 0)
                        {
                            url += "oImg.setAttribute('height', '" + thumbnailHeight.ToString() + "px'); ";
                            url += "oImg.style.height= '" + thumbnailHeight.ToString() + "px'; ";
                        }
                        url += "parent.insertBefore(oImg, button.nextSibling);";

                        break;
                    case UploadType.Audio:
                    case UploadType.Voice:
                        // An existing label is reused and only its text is updated; the label is
                        // inserted only when it was newly created.
                        url += "var oLabel = document.getElementById('" + EscapeJsString(name) + "_info_label'); ";
                        url += "var insertLabel = false; ";
                        url += "if (oLabel == null) { ";
                        url += "insertLabel = true; ";
                        url += "oLabel = document.createElement('label'); ";
                        url += "oLabel.setAttribute('id', '" + EscapeJsString(name) + "_info_label'); } ";
                        url += "oLabel.innerHTML = '&nbsp;File attached'; ";
                        url += "if (insertLabel == true) { ";
                        url += "oLabel.setAttribute('for', button.id); ";
                        url += "parent.insertBefore(oLabel, button.nextSibling); }";
                        break;
                }
            }
            // url is empty only when the replace branch failed, and then nothing runs in the page.
            if (url != string.Empty)
            {
                SolvaTix.Utils.Locator.Survey.DoRunJavascript(url, true);
            }

        }

        /// <summary>
        /// Escapes a value for use inside a quoted JavaScript string. Null or empty input gives an
        /// empty string.
        /// </summary>
        private static string EscapeJsString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    default:
                        if (c < 0x20 || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

#endregion Photo uploads
    }

}
