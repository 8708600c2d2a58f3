/*
 * Asks the input-method service to close the soft keyboard on a window of the front activity, and
 * does nothing when there is no activity or no such service.
 */
using Android.Content;
using Android.Views.InputMethods;
using Plugin.CurrentActivity;

namespace SymeMex.Platform.Droid
{
    /// <summary>
    /// Hides the soft keyboard of the current activity.
    /// </summary>
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var inputMethodManager = activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null)
            {
                // The focused view's window token is preferred; with no focused view, the token of
                // the activity window's decor view is used, so the keyboard still closes.
                var token = activity.CurrentFocus?.WindowToken ?? activity.Window.DecorView.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
            }
        }
    }
}
