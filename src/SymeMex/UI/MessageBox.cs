/*
 * Shows alert dialogs on a Xamarin.Forms page and runs caller-supplied actions depending on the
 * button pressed. Every public method forwards to one private method, passing fixed or localised
 * button labels. The async variants return the user's answer, while the void variants start the
 * dialog and return at once. The alert is shown through DispatchAdapter.Invoke, and a
 * TaskCompletionSource carries the answer from inside that callback back to the awaiting caller.
 * The page used is CurrentPage.
 */
using SymeMex.Localisation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolvaTix;

namespace SymeMex.UI
{
    public static class MessageBox
    {
        // Default to be the current page of the navigation.
        private static Page _currentPage;
        /// <summary>
        /// An explicitly set page wins. Setting it back to null falls back to the last page on the
        /// navigation stack, and LastOrDefault gives null if that stack is empty.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                return _currentPage ?? XFormsApp.NavigationPage.Navigation.NavigationStack.LastOrDefault();
            }
            set
            {
                _currentPage = value;
            }
        }

        public static async Task<bool> ShowMessageAsync(string strMessage)
        {
            // The empty OK label falls back to the localised OK text, and the empty cancel label
            // gives a one-button alert, so this task yields true once the alert is dismissed.
            return await ShowMessageWithButtonsAndFunctions(strMessage, "", string.Empty, null, null);
        }

        public static async Task<bool> ShowMessageYesNoAsync(string strMessage, Action okfunction, Action cancelfunction)
        {
            // "Yes" and "No" are literal and not localised. The task yields true for Yes and false
            // for No, after the matching action has run.
            return await ShowMessageWithButtonsAndFunctions(strMessage, "Yes", "No", okfunction, cancelfunction);
        }

        public static async Task<bool> ShowMessageOKCancelAsync(string strMessage, Action okfunction, Action cancelfunction = null)
        {
            return await ShowMessageWithButtonsAndFunctions(strMessage, "OK", "Cancel", okfunction, cancelfunction);
        }

        public static void ShowErrorMessage(string strMessage)
        {
            // Passes the same arguments as ShowMessageAsync, so the dialog shows the localised OK
            // button and no cancel button.
            ShowMessageWithButtonsAndFunctions(strMessage, "", String.Empty, null, null);
        }

        public static void ShowMessageWithYesNo(string strMessage, Action okfunction, Action cancelfunction = null)
        {
            ShowMessageWithButtonsAndFunctions(strMessage, "Yes", "No", okfunction, cancelfunction);
        }

        public static void ShowMessageWithCustomButtons(string strMessage, string okButtonText, string cancelButtonText, Action okfunction, Action cancelfunction)
        {
            ShowMessageWithButtonsAndFunctions(strMessage, okButtonText, cancelButtonText, okfunction, cancelfunction);
        }

        public static void ShowMessageWithCancel(string strMessage, Action okfunction, Action cancelfunction)
        {
            ShowMessageWithButtonsAndFunctions(strMessage, "OK", "Cancel", okfunction, cancelfunction);
        }

        public static void ShowMessage(string strMessage)
        {
            ShowMessageWithButtonsAndFunctions(strMessage, Resources.ButtonTextOk, String.Empty, null, null);
        }

        public static void ShowMessage(string strMessage, Action okfunction)
        {
            ShowMessageWithButtonsAndFunctions(strMessage, Resources.ButtonTextOk, String.Empty, okfunction, null);
        }
        public static void ShowErrorMessage(string strMessage, Action okfunction)
        {
            ShowMessageWithButtonsAndFunctions(strMessage, Resources.ButtonTextOk, String.Empty, okfunction, null);
        }

        /// <summary>
        /// An empty or null OK label falls back to the localised OK text. An empty or null cancel
        /// label shows a one-button alert, where the cancel action never runs. The task ends with
        /// the user's answer; the void helpers above do not wait for it.
        /// </summary>
        private static async Task<bool> ShowMessageWithButtonsAndFunctions(string strMessage, string okButtonLabel, string cancelButtonLabel, Action okfunction, Action cancelfunction)
        {
            bool result = false;
            // Completed only inside the dispatched lambda, after the chosen action has run.
            // Awaiting it is what keeps the returned task pending until the user answers.
            var answered = new TaskCompletionSource<bool>();

            if (string.IsNullOrEmpty(strMessage))
            {
                result = false;
            }


            // Always empty, so every alert is shown without a heading.
            var title = string.Empty;

            if (string.IsNullOrEmpty(okButtonLabel))
            {
                okButtonLabel = Resources.ButtonTextOk;
            }

            if (string.IsNullOrEmpty(cancelButtonLabel))
            {
                // no 'cancel' button
                DispatchAdapter.Invoke(async () => {
                    // The one-button DisplayAlert overload returns no answer. Result is therefore
                    // set to true after any dismissal, and okfunction runs before the task
                    // completes.
                    await CurrentPage.DisplayAlert(title, strMessage, okButtonLabel);
                    okfunction?.Invoke();
                    result = true;
                    answered.SetResult(result);
                });
            }
            else
            {
                DispatchAdapter.Invoke(async () => {
                    // DisplayAlert returns true for the accept (OK/Yes) button and false for the
                    // cancel button, and that choice picks which action runs below.
                    result = await CurrentPage.DisplayAlert(title, strMessage, okButtonLabel, cancelButtonLabel);

                    if (result)
                    {
                        okfunction?.Invoke();
                    }
                    else
                    {
                        cancelfunction?.Invoke();
                    }
                    // Set after the action has run, so a caller awaiting the task sees that
                    // action's effects already applied.
                    answered.SetResult(result);
                });
            }

            return await answered.Task;
        }
    }
}
