// Stand-in for Mono.Android's Android.Widget: the native controls the app's renderers touch (text boxes,
// buttons, seek bars), holding their state for the phone stand-in.
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual string Text { get; set; }

        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }

        /// <summary>
        /// The flag is ignored in this stub, unlike Android, where it sets a transformation that
        /// shows the text in capitals; here the text keeps the case it was given.
        /// </summary>
        public void SetAllCaps(bool allCaps) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : Android.Views.View
    {
        public ProgressBar(Context context) : base(context) { }

        public int Max { get; set; } = 100;

        public int Progress { get; set; }
    }

    /// <summary>A seek bar; the phone has no command to drag it, so its touch events are not raised.</summary>
    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }

            public SeekBar SeekBar { get; }
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }
}
