/*
 * Shows a given view as a popup over a 40%-opaque black backdrop, which neither the back button
 * nor a tap outside the content closes.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SymeMex.UI.Controls
    {
    public class PopupDialogBase : PopupPage
        {
        public PopupDialogBase(View contentBody)
            {
            Content = contentBody;
            BackgroundColor = new Color(0, 0, 0, 0.4);
            }

        protected override void OnAppearingAnimationEnd()
            {
            Content.FadeTo(1, 250);
            }

        protected override void OnDisappearingAnimationBegin()
            {
            Content.FadeTo(1, 250);
            }

        protected override bool OnBackButtonPressed()
            {
            // Returning true marks the back press as handled, so it does not dismiss the popup.
            return true;
            }

        protected override bool OnBackgroundClicked()
            {
            return false;
            }
        }
    }
