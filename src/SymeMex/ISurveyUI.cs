/*
 * Survey view hooks: start its timer, and run JavaScript, getting a string back.
 */
namespace SymeMex
{
    public interface ISurveyUI
    {
        void StartTimer();
        string RunJavascript(string js, bool bSetTouched);
    }
}
