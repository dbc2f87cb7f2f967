using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    /// <summary>
    /// Opens the explorer tool window, creating it on first use; no other command opens it.
    /// </summary>
    [Export(typeof(ShellCommand))]
    public class ShowXamlSpyExplorerCommand : ShellCommand
    {
        public ShowXamlSpyExplorerCommand()
            : base(CommandSetIds.XamlSpy, 288, null)
        {
            this.IsGlobalCommand = true;
        }

        [Import]
        VSServiceProvider ServiceProvider { get; set; }

        protected override void OnExecute(object parameter)
        {
            ToolWindowPane toolWindow = this.ServiceProvider.Package.FindToolWindow(typeof(ExplorerToolWindow), 0, true);

            if ((null == toolWindow) || (null == toolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
        }
    }
}
