/*
 * Two enums whose members each carry a string value: help pages to open, and actions a media
 * control reports.
 */
namespace SolvaTix
{
    public enum HelpPage
    {
        [StringValue("help")]
        Help,
        [StringValue("connecting")]
        Connecting,
        [StringValue("options")]
        Options,
        [StringValue("statistics")]
        Statistics,
        /// <summary>
        /// Surveys maps to the troubleshooting string, not to a surveys one.
        /// </summary>
        [StringValue("troubleshooting")]
        Surveys
    }

    public enum MediaClickOptions
    {
        [StringValue("fileupload")]
        Upload,
        [StringValue("filedelete")]
        Remove,
        [StringValue("signaturesave")]
        SignatureSave
    }
}
