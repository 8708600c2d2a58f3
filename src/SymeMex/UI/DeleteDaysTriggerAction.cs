/*
 * Reverts an Entry's text to its last accepted value when an edit makes it longer than two
 * characters or not an integer.
 */
using Xamarin.Forms;

namespace SymeMex.UI
{
    public class DeleteDaysTriggerAction : TriggerAction<Entry>
    {
        private string _prevValue = string.Empty;

        protected override void Invoke(Entry sender)
        {
            bool isNumber = int.TryParse(sender.Text, out int v);
            // Blank text skips the checks and is stored as the accepted value.
            if (!string.IsNullOrWhiteSpace(sender.Text))
                if (sender.Text.Length > 2 || !isNumber)
                {
                    sender.Text = _prevValue;
                    return;
                }

            _prevValue = sender.Text;
        }
    }
}
