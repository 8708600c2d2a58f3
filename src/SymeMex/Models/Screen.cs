/*
 * Every destination a screen navigator can be asked for, from login and survey pages to dialogs,
 * support upload and Self.
 */
namespace SymeMex.Models
{
    public enum Screen
    {
        Login,
        LoginAppear,
        SelectSurvey,
        Survey,
        Settings,
        SetURL,
        Statistics,
        Help,
        About,
        SiteId,
        Signature,
        Microphone,
        Support,
        SupportUpload,
        ManagePartials,
        LocationDialog,
        OpenSurveysAfterSync,
        DemoMode,
        Self
    }
}
