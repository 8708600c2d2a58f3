/*
 * Describes one response file on disk and decides whether it can be indexed. The constructor first
 * turns a .txt response into a zip through ResultsUploadService.ZipResultsFiles. It then reads a
 * .zip name of the form first-part.guid[.count].zip: the URL-decoded first part gives SurveyId and
 * SurveyStatsName, the second gives ResponseGuid, and an optional third gives Count.
 * SolvaTix.Zip.CheckContents sets the attachment and email-alert flags. IsValid is false for any
 * other extension or any part that does not parse.
 */
using System;
using System.Web;

namespace SymeMex.Operations.Services
{
    public class ResponsesIndexEntry
    {
        public string Filename { get; set; }
        public string SurveyId { get; set; }
        public string SurveyStatsName { get; set; }
        public int Count { get; set; }
        public Guid ResponseGuid { get; set; }
        public bool IsValid { get; set; }
        public bool ContainsAttachments { get; set; }
        public bool ContainsEmailAlerts { get; set; }

        public string GetSurveyId(string filename)
        {
            return HttpUtility.UrlDecode(Filename.Split('.')[0]);
        }

        public string GetStatsName(string filename)
        {
            // URL-decodes the text before the first dot; for example, "Site%201.x.zip" gives "Site
            // 1".
            return HttpUtility.UrlDecode(filename.Split('.')[0]);
        }

        public ResponsesIndexEntry(string filepath)
        {
            bool isvalid = true;
            string currentfile = filepath;

            if (System.IO.Path.GetExtension(currentfile) == ".txt")
            {
                // Get the directory and filename
                string directory = System.IO.Path.GetDirectoryName(currentfile);
                // The survey folder sits beside the file's own folder: for
                // ".../Data/Responses/Site%201.g.txt" it is ".../Data/Surveys/Site 1".
                string surveyDirectory = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(directory), 
                    "Surveys", 
                    HttpUtility.UrlDecode(System.IO.Path.GetFileName(currentfile).Split('.')[0]));

                // Get the Guid
                string guidstring = System.IO.Path.GetFileName(currentfile).Split('.')[1];
                Guid guid;
                // If the second part is not a guid, a fresh one is made, so the zip is still built
                // under a guid.
                if (!Guid.TryParse(guidstring, out guid))
                {
                    // Create new
                    guid = Guid.NewGuid();
                }

                // Attempt to zip the results
                string newname;
                bool hasAttachment = false;
                bool hasEmailAlert = false;
                isvalid = ResultsUploadService.ZipResultsFiles(currentfile, guid, surveyDirectory, directory, out newname, out hasAttachment, out hasEmailAlert);

                // If the zipping worked, update the filepath
                if (isvalid && newname != string.Empty)
                {
                    // With an empty new name the path stays .txt, and it is marked invalid below
                    // as not being a .zip.
                    currentfile = newname;
                }
            }

            // Check that the filename is valid
            if (isvalid)
            {
                // Only .zip files, whether passed in or just made, can be valid; any other
                // extension sets IsValid false.
                if (System.IO.Path.GetExtension(currentfile) == ".zip")
                {
                    // Check attachments
                    bool hasAttachment = false;
                    bool hasEmailAlert = false;
                    SolvaTix.Zip.CheckContents(currentfile, out hasAttachment, out hasEmailAlert);
                    ContainsAttachments = hasAttachment;
                    ContainsEmailAlerts = hasEmailAlert;

                    // For example, "Site%201.<guid>.3.zip" splits into three parts, giving
                    // SurveyId "Site 1", ResponseGuid from the guid and Count 3.
                    string[] parts = System.IO.Path.GetFileNameWithoutExtension(currentfile).Split('.');
                    // With fewer than two dot-separated parts there is no survey id and guid, and
                    // the entry is invalid.
                    if (parts.Length >= 2)
                    {
                        // Filename keeps the extension, so the guid is still its second dot part;
                        // it is set even when that guid then fails to parse.
                        Filename = System.IO.Path.GetFileName(currentfile);

                        Guid guid;
                        isvalid = Guid.TryParse(Filename.Split('.')[1], out guid);
                        if (isvalid)
                        {
                            ResponseGuid = guid;
                        }

                        // SurveyId and SurveyStatsName both come out as the decoded text before
                        // Filename's first dot, so they are equal.
                        SurveyId = GetSurveyId(Filename);
                        SurveyStatsName = GetStatsName(Filename);
                    }
                    else
                    {
                        isvalid = false;
                    }

                    // With only two parts, a valid entry gets Count 0.
                    int count = 0;
                    if (parts.Length >= 3)
                    {
                        // A count that is not a number makes the entry invalid even if the guid
                        // parsed; a number does not make up for a guid that did not.
                        isvalid &= Int32.TryParse(parts[2], out count);
                    }
                    if (isvalid)
                    {
                        Count = count;
                    }
                }
                else
                {
                    isvalid = false;
                }
            }

            // Properties not reached on an invalid path keep their defaults, so Filename and
            // SurveyId can be null when IsValid is false.
            IsValid = isvalid;
        }
    }
}
