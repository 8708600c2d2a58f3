namespace SymeMex.Branding
{
    /// <summary>
    /// The app's own brand: the user may set the server address, and the demo surveys ship.
    /// </summary>
    public class Snap : IBrand
    {
        public string ApplicationTitle => SolvaTix.Constants.APPLICATION_NAME;
        public string AppMainColour => "#37373E";
        public string AppGreenColour => "#2FD0B4";
        public string ServerURL => string.Empty;
        public string PrivacyURL => "https://www.talvefen.com/privacy";
        public string LicenseURL => "https://www.talvefen.com/licence";
        public string HelpURL => "https://www.talvefen.com/help";
        public string AboutPage => "about";
        public bool ShowSetURL => true;
        public bool ShowDemoSurveys => true;
    }
}
