using System;
using System.ComponentModel.Design;
using System.Windows.Input;
using Microsoft.VisualStudio.Shell;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    /// <summary>
    /// A command of the package's command table. The package registers every visible command with
    /// its menu service, so the menus, toolbars and context menus reach it; a command that is not
    /// global is also registered with each tool window. It runs the given view model command, or
    /// its own <see cref="OnExecute"/>.
    /// </summary>
    public abstract class ShellCommand
    {
        private readonly CommandID id;
        private readonly ICommand command;
        private OleMenuCommand menuCommand;

        protected ShellCommand(Guid commandSet, int id, ICommand command)
        {
            this.id = new CommandID(commandSet, id);
            this.command = command;
            this.IsVisible = true;
        }

        /// <summary>
        /// Gets whether the package registers the command with its menu service.
        /// </summary>
        public bool IsVisible { get; protected set; }

        /// <summary>
        /// Gets whether the command belongs to the shell's own menus rather than to the tool windows.
        /// </summary>
        public bool IsGlobalCommand { get; protected set; }

        /// <summary>
        /// Gets whether the tool window with the given caption registers the command with its own
        /// menu service; it does so for every command that is not global.
        /// </summary>
        public virtual bool IsValidForToolWindow(string caption)
        {
            return !this.IsGlobalCommand;
        }

        /// <summary>
        /// Gets the menu command the shell calls; one for the life of the command.
        /// </summary>
        public MenuCommand GetMenuCommand()
        {
            if (this.menuCommand == null)
            {
                this.menuCommand = new OleMenuCommand(OnInvoke, this.id);
                this.menuCommand.BeforeQueryStatus += (sender, e) => OnBeforeQueryStatus((OleMenuCommand)sender);
            }
            return this.menuCommand;
        }

        private void OnInvoke(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            OnExecute(args != null ? args.InValue : null);
        }

        /// <summary>
        /// Runs the view model command, when it can execute.
        /// </summary>
        protected virtual void OnExecute(object parameter)
        {
            if (this.command != null && this.command.CanExecute(parameter))
            {
                this.command.Execute(parameter);
            }
        }

        /// <summary>
        /// Called before the shell shows the command: it is enabled while the view model command can
        /// execute.
        /// </summary>
        protected virtual void OnBeforeQueryStatus(OleMenuCommand cmd)
        {
            cmd.Enabled = this.command == null || this.command.CanExecute(null);
        }
    }
}
