using Xamarin.Forms;

namespace SymeMex.UI
{
	/// <summary>
	/// Entry length validator behavior.
	/// </summary>
	public class EntryLengthValidatorBehavior : Behavior<Entry>
	{
		/// <summary>
		/// Gets or sets the maximum length.
		/// </summary>
		/// <value>The maximum length.</value>
		public int MaxLength { get; set; }

		/// <summary>
		/// Called after attached to.
		/// </summary>
		/// <param name="bindable">Bindable.</param>
		protected override void OnAttachedTo(Entry bindable)
		{
			base.OnAttachedTo(bindable);
			bindable.TextChanged += OnEntryTextChanged;
		}

		/// <summary>
		/// Called after detaching from.
		/// </summary>
		/// <param name="bindable">Bindable.</param>
		protected override void OnDetachingFrom(Entry bindable)
		{
			base.OnDetachingFrom(bindable);
			// Unsubscribe so that a detached rule no longer trims this field.
			bindable.TextChanged -= OnEntryTextChanged;
		}

		/// <summary>
		/// Handles the entry text changed event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		void OnEntryTextChanged(object sender, TextChangedEventArgs e)
		{
			Entry entry = sender as Entry;
			var text = entry.Text;
			// MaxLength defaults to 0, so an unset rule empties the field. A field cleared to null
			// has nothing to trim.
			if (text != null && text.Length > MaxLength)
			{
				// Only the last character is cut, but setting Text raises TextChanged again. A
				// paste of 13 characters into a limit of 10 is trimmed over three passes down to
				// 10.
				text = text.Remove(text.Length - 1);
				entry.Text = text;
			}
		}
	}
}
