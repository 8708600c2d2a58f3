using System;
using Xamarin.Forms;

namespace SolvaTix
{
    /// <summary>
    /// Runs actions on the UI thread.
    /// </summary>
    public class DispatchAdapter : IDispatchOnUIThread
    {
        /// <summary>
        /// Always queued, also when called on the UI thread, so the action runs after the caller
        /// returns.
        /// </summary>
        public static void Invoke(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        void IDispatchOnUIThread.Invoke(Action action)
        {
            DispatchAdapter.Invoke(action);
        }
    }
}
