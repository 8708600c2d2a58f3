/*
 * Read-only branding values: the title, two colours, server and info URLs, an about page, and
 * flags that toggle the set-URL screen and demo surveys.
 */
namespace SymeMex.Branding
{
    public interface IBrand
    {
        string ApplicationTitle { get; }
        string AppMainColour { get; }
        string AppGreenColour { get; }
        string ServerURL { get; }
        string PrivacyURL { get; }
        string LicenseURL { get; }
        string HelpURL { get; }
        string AboutPage { get; }
        bool ShowSetURL { get; }
        bool ShowDemoSurveys { get; }
    }
}
