/*
 * Shows the properties tool window when command 296 of the XamlSpy command set runs. The MEF
 * export lets this command be collected as a ShellCommand, and the imported ServiceProvider
 * supplies the package that finds or creates the window.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ShowXamlSpyPropertiesCommand : ShellCommand
    {
        private VSServiceProvider serviceProvider;

        public ShowXamlSpyPropertiesCommand()
            : base(CommandSetIds.XamlSpy, 296, null)
        {
            this.IsGlobalCommand = true;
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
            ToolWindowPane toolWindow = this.ServiceProvider.Package.FindToolWindow(typeof(PropertiesToolWindow), 0, true);

            // A missing pane or frame is reported as NotSupportedException. Otherwise a failing
            // HRESULT from Show becomes an exception through ErrorHandler.ThrowOnFailure.
            if ((null == toolWindow) || (null == toolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
        }
    }
}
