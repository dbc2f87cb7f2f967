/*
 * Opens the properties tool window when command 297 of the XamlSpy command set runs.
 * IsGlobalCommand is false here, while the otherwise matching command 296 sets it to true. Both
 * commands ask for instance 0 of PropertiesToolWindow, so they show the same window.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ShowXamlSpyProperties2Command : ShellCommand
    {
        private VSServiceProvider serviceProvider;

        public ShowXamlSpyProperties2Command()
            : base(CommandSetIds.XamlSpy, 297, null)
        {
            this.IsGlobalCommand = false;
        }

        [Import]
        VSServiceProvider ServiceProvider
        {
            get
            {
                return serviceProvider;
            }
            set
            {
                serviceProvider = value;
            }
        }

        protected override void OnExecute(object parameter)
        {
            // Passing true makes FindToolWindow create instance 0 on first use, so a null pane or
            // frame here means the window couldn't be created.
            ToolWindowPane toolWindow = this.ServiceProvider.Package.FindToolWindow(typeof(PropertiesToolWindow), 0, true);

            if ((null == toolWindow) || (null == toolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
        }
    }
}
