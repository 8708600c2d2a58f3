/*
 * Holds focus on an Entry whose text fails a numeric check: when the Entry loses focus, its text
 * is checked against Min and Max, and focus is sent back if the check fails.
 */
using Xamarin.Forms;
using SymeMex.Models;

namespace SymeMex.UI
{
    public class ValidateTextBoxBehaviour : Behavior<Entry>
    {
        public string Min { get; set; }
        public string Max { get; set; }
        public string Label { get; set; }
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.Unfocused += AssociatedObjectOnLostFocus;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            // Matches the subscription in OnAttachedTo, so a detached behaviour stops refocusing
            // the Entry.
            bindable.Unfocused -= AssociatedObjectOnLostFocus;
            base.OnDetachingFrom(bindable);
        }
        private void AssociatedObjectOnLostFocus(object sender, FocusEventArgs routedEventArgs)
        {
            // The exiting flag is checked first, so leaving the screen skips validation and never
            // traps focus.
            if (!((ViewModelLocator)((XFormsApp)Application.Current).Resources["Locator"]).Settings.IsExitingScreen && !Validator.ValidateNumber(Label, ((Entry)sender).Text, Min, Max, true))
            {
                ((Entry)sender).Focus();
            }
        }
    }
}
