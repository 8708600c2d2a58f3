/*
 * Slider that re-raises touches: TouchDownEvent and TouchUpEvent, assigned in the constructor,
 * raise TouchDown and TouchUp with this slider as the sender and empty args, dropping the caller's
 * sender and arguments.
 */
using System;

namespace SymeMex.UI
{
	public class Slider : Xamarin.Forms.Slider
	{
		public event EventHandler TouchDown;
		public event EventHandler TouchUp;

        public EventHandler TouchDownEvent { get; set; }
        public EventHandler TouchUpEvent { get; set; }
        public Slider()
        {
            TouchDownEvent = (sender, e) => { TouchDown?.Invoke(this, EventArgs.Empty); };
            TouchUpEvent = (sender, e) => { TouchUp?.Invoke(this, EventArgs.Empty); };
        }
	}


}
