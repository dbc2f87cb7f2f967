/*
 * Shows the visualizer tool window when command 312 of the XamlSpy command set runs. MEF fills
 * ServiceProvider before execution, and its package's FindToolWindow finds instance 0 of
 * VisualizerToolWindow, creating it if it doesn't exist yet.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ShowXamlSpyVisualizerCommand : ShellCommand
    {
        private VSServiceProvider serviceProvider;

        public ShowXamlSpyVisualizerCommand()
            : base(CommandSetIds.XamlSpy, 312, null)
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
            ToolWindowPane toolWindow = this.ServiceProvider.Package.FindToolWindow(typeof(VisualizerToolWindow), 0, true);

            if ((null == toolWindow) || (null == toolWindow.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            // Frame is cast to IVsWindowFrame to call Show, and a failing HRESULT becomes an
            // exception instead of being ignored.
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
        }
    }
}
