/*
 * Builds the About page HTML and returns it as a string. GetHtmlFile supplies the page text and,
 * through its out parameter, the folder path it came from. InsertBaseTag turns that path into a
 * base URL so relative links and images resolve against the file's folder. InsertVersion then
 * writes the app version into the paragraph after "Version " and fills the bracketed branding
 * placeholders.
 */
using System;

namespace SymeMex.Models
{
    public class AboutViewModel
    {

        public string AboutPage()
        {
            string version = AppData.Version;

            string path = string.Empty;
            string stringHTML = string.Empty;

            stringHTML = SolvaTix.FolderHelper.GetHtmlFile("About", AppData.Branding.AboutPage, out path);
            stringHTML = InsertBaseTag(stringHTML, path);
            stringHTML = InsertVersion(stringHTML, version);

            return stringHTML;
        }

        private string InsertVersion(string stringHTML, string strVersion)
        {
            int pos = stringHTML.IndexOf("Version ");

            if (pos >= 0)
            {
                // Moves pos just past the first space at or after "Version ". Text from there up
                // to the next "</p>" is replaced, so "<p>Version 1.0</p>" with "2.3" gives
                // "<p>Version 2.3</p>".
                pos = stringHTML.IndexOf(" ", pos) + 1;
                int eop = stringHTML.IndexOf("</p>", pos);

                // If no "</p>" follows, eop is -1 and the version text is left untouched.
                if (pos > 0 && eop > 0)
                {
                    stringHTML = stringHTML.Substring(0, pos) + strVersion + stringHTML.Substring(eop);
                }
            }

            stringHTML = stringHTML.Replace("[YEAR]", DateTime.Now.Year.ToString());
            stringHTML = stringHTML.Replace("[APPLICATION-NAME]", AppData.Branding.ApplicationTitle);
            stringHTML = stringHTML.Replace("[PRIVACY-URL]", AppData.Branding.PrivacyURL);
            stringHTML = stringHTML.Replace("[LICENCE-URL]", AppData.Branding.LicenseURL);

            return stringHTML;
        }

        private string InsertBaseTag(string stringHTML, string baseURL)
        {
            // Matches only the literal "<head>", so a head tag with attributes or other casing
            // gets no base tag.
            stringHTML = stringHTML.Replace("<head>", "<head><base href = '" + new Uri(baseURL).AbsoluteUri + "/' />");

            return stringHTML;
        }
    }
}
