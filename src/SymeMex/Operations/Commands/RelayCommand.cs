using System;
using Xamarin.Forms;

namespace SymeMex.Operations.Commands
{
    /// <summary>
    /// A command over an execute action and a can-execute check; ChangeCanExecute makes bound
    /// buttons ask the check again.
    /// </summary>
    public class RelayCommand : Command
    {
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute, string commandName = null)
            : base(execute, canExecute)
        {
        }
    }
}
