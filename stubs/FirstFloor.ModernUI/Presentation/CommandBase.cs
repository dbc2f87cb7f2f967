// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
using System;
using System.Windows.Input;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// Base of the commands: Execute runs OnExecute. CanExecuteChanged follows WPF's requery, so
    /// buttons ask CanExecute again after input; OnCanExecuteChanged asks for that requery now.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void OnCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OnExecute(parameter);
        }

        protected abstract void OnExecute(object parameter);
    }
}
