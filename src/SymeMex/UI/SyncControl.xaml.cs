/*
 * Shows a sync status icon in one of four modes: hidden, a tick, a full-opacity still spinner, or
 * a half-opacity spinner that keeps rotating. The setters and the rotation loop all share the
 * private draw state. Calling SetTick, SetStatic or SetBlank ends a running spin after its current
 * turn. SetTick shows its icon only if no other state was set during its delay.
 */
using System;
using System.Threading.Tasks;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncControl
        : ContentView
    {
        private enum DrawState 
        { 
            Blank, 
            Tick, 
            Static, 
            Spinning 
        };
        private DrawState eDrawState;

        public SyncControl()
        {
            InitializeComponent();

            this.SetBlank();
        }

        public async void SetTick()
        {
            this.eDrawState = DrawState.Tick;

            // The tick appears after 800 ms, one full spin turn, unless the state changed during
            // that wait.
            await Task.Delay(800);
            if (this.eDrawState != DrawState.Tick)
                return;

            this.Opacity = 1;
            this.imgSpinner.Source   = "SyncTickIcon.png";

            this.InvalidateLayout();
        }

        public void SetStatic()
        {
            this.eDrawState = DrawState.Static;

            this.Opacity = 1;
            this.imgSpinner.Source = "SyncSpinIcon.png";

            this.InvalidateLayout();
        }

        public void SetBlank()
        {
            this.eDrawState = DrawState.Blank;

            this.imgSpinner.Source = string.Empty;

            this.InvalidateLayout();
        }

        public bool Spinning()
        {
            return this.eDrawState == DrawState.Spinning;
        }

        public async Task<bool> Spin()
        {
            this.eDrawState = DrawState.Spinning;
            this.imgSpinner.Source = "SyncSpinIcon.png";
            // Half opacity marks a sync in progress; SetTick and SetStatic restore full opacity,
            // but SetBlank does not.
            this.Opacity = 0.5;

            // Completes only after another setter changes the state and the current turn finishes;
            // returns false if no turn ran.
            return await this.RotateElement();
        }

        private async Task<bool> RotateElement()
        {
            bool cancelled = false;

            // Setting Static here keeps the loop from running, so the dimmed spinner stays still
            // and Spinning() reports false.
            if (AppData.Battery.IsPowerSaving)
            {
                //disable spin animation, power saving!
                this.eDrawState = DrawState.Static;
            }
            
            try
            {
                //If animation available, cancel so device can't freeze/crash
                await this.imgSpinner.RotateTo(0, 0);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception attempting animation. Now disabled", ex);
                this.eDrawState = DrawState.Static;
            }

            // The state is checked only between turns; resetting Rotation to 0 makes each 800 ms
            // turn start again from 0 to 360 degrees.
            while (this.eDrawState == DrawState.Spinning)
            {
                cancelled = await this.imgSpinner.RotateTo(360, 800, Easing.Linear);
                this.imgSpinner.Rotation = 0;
            }

            return cancelled;
        }
    }
}
