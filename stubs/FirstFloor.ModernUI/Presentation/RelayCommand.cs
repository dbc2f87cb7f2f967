// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
using System;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// A command that runs the given action; with a predicate, it can execute only while the
    /// predicate returns true.
    /// </summary>
    public class RelayCommand : CommandBase
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        protected override void OnExecute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
