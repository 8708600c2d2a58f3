using System;
using System.ComponentModel;
using System.Threading;

namespace SymeMex.Models
{
    /// <summary>
    /// Base of the view models: property change notification and the token source their
    /// background work is cancelled through.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public CancellationTokenSource TokenSource { get; set; } = new CancellationTokenSource();

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaiseEvent(EventHandler handler)
        {
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
