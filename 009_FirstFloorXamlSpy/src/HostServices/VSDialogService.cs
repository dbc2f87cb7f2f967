using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy.VisualStudio;
using FirstFloor.XamlSpy.VisualStudio.Settings;
using FirstFloor.XamlSpy.Windows;
using Microsoft.VisualStudio.Shell.Interop;

namespace FirstFloor.XamlSpy.HostServices
{
    /// <summary>
    /// The dialogs that the explorer's parts ask for, in Visual Studio: the shell's message box,
    /// the package's options page, the add-app wizard in a window of its own, and the progress of
    /// long tasks in the status bar.
    /// </summary>
    [Export(typeof(IDialogService))]
    internal class VSDialogService : IDialogService
    {
        [Import]
        private VSServiceProvider ServiceProvider { get; set; }

        [Import]
        private Lazy<AddAppWizardViewModelBase> AddAppWizard { get; set; }

        public MessageBoxResult ShowMessage(string message, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Asterisk)
        {
            return DialogService.ShowMessage((IVsUIShell)this.ServiceProvider.GetService(typeof(SVsUIShell)), message, buttons, icon);
        }

        public void ShowOptions()
        {
            this.ServiceProvider.Package.ShowOptionPage(typeof(GeneralSettingsPage));
        }

        /// <summary>
        /// Shows the wizard from its first page until one of its pages closes it, or the user does.
        /// </summary>
        public void ShowAddAppWizard()
        {
            var wizard = this.AddAppWizard.Value;
            wizard.Reset();
            new AddAppWizardWindow(wizard) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        public ITaskMonitor CreateTaskMonitor(string displayName)
        {
            return new StatusBarTaskMonitor((IVsStatusbar)this.ServiceProvider.GetService(typeof(SVsStatusbar)), displayName);
        }

        /// <summary>
        /// Shows a task's progress in the shell's status bar until it is disposed; the task runs to
        /// its end (the status bar offers no cancel).
        /// </summary>
        private sealed class StatusBarTaskMonitor : ITaskMonitor
        {
            private const uint Steps = 1000;

            private readonly IVsStatusbar statusBar;
            private readonly string displayName;
            private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            private uint cookie;

            public StatusBarTaskMonitor(IVsStatusbar statusBar, string displayName)
            {
                this.statusBar = statusBar;
                this.displayName = displayName;
                ReportProgress(0, null);
            }

            public CancellationToken Token
            {
                get { return CancellationToken.None; }
            }

            /// <summary>
            /// The status bar is the UI thread's: reports from other threads are handed on to it.
            /// </summary>
            public void ReportProgress(double? progress, string message, params object[] o)
            {
                var label = message == null ? this.displayName : TextFormatter.Format(message, o);
                this.dispatcher.BeginInvoke(new Action(() =>
                {
                    if (progress.HasValue)
                    {
                        this.statusBar.Progress(ref this.cookie, 1, label, (uint)(Math.Max(0, Math.Min(1, progress.Value)) * Steps), Steps);
                    }
                    else
                    {
                        this.statusBar.SetText(label);
                    }
                }));
            }

            public void Dispose()
            {
                this.dispatcher.BeginInvoke(new Action(() =>
                {
                    this.statusBar.Progress(ref this.cookie, 0, string.Empty, 0, 0);
                    this.statusBar.SetText(string.Empty);
                }));
            }
        }
    }
}
