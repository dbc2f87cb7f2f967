using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Presentation.Mui;

namespace FirstFloor.XamlSpy.Presentation.Apps {
    /// <summary>
    /// Application-global view-model that manages applications.
    /// </summary>
    [Export]
    public class AppsViewModel {
        /// <summary>
        /// Returns the command to add an app.
        /// </summary>
        [Command("cmd://addapp")]
        public ICommand AddAppCommand { get; private set; }

        /// <summary>
        /// Returns the command to start the selected app.
        /// </summary>
        public ICommand StartAppCommand { get; private set; }

        /// <summary>
        /// Returns the command to start and spy the selected app.
        /// </summary>
        public ICommand StartAndSpyAppCommand { get; private set; }

        [Import]
        private ExplorerViewModel Explorer { get; set; }

        [Import]
        private IDialogService DialogService { get; set; }

        [Import]
        private NotificationViewModel Notifications { get; set; }

        /// <summary>
        /// Gets the app managers.
        /// </summary>
        [ImportMany]
        public AppManager[] AppManagers { get; private set; }

        /// <summary>
        /// Initializes a new instance of the AppsViewModel class.
        /// </summary>
        public AppsViewModel() {
            // create non import-based members
            this.AddAppCommand = new RelayCommand((d) => this.AddApp());
            // Both commands share one implementation; the flag selects whether the app is spied
            // after it starts.
            this.StartAppCommand = new RelayCommand((d) => this.StartAppAsync(false), (d) => this.CanStartApp(false));
            this.StartAndSpyAppCommand = new RelayCommand((d) => this.StartAppAsync(true), (d) => this.CanStartApp(true));
        }

        /// <summary>
        /// Adds a new app.
        /// </summary>
        public void AddApp() {
            this.Explorer.DialogService.ShowAddAppWizard();
        }

        /// <summary>
        /// Returns whether the selected node can be started.
        /// </summary>
        /// <param name="spy">A value indicating whether the app should automatically be spied.</param>
        public bool CanStartApp(bool spy) {
            // Only AppNode selections can be started; folders and other nodes disable both
            // commands.
            var node = this.Explorer.SelectedNode as AppNode;
            return node != null && node.AppManager.CanActivate(node.App, spy);
        }
        /// <summary>
        /// Starts the selected node.
        /// </summary>
        /// <param name="spy">A value indicating whether the app should automatically be spied.</param>
        public async void StartAppAsync(bool spy) {
            // Re-checks the selection because the method is public and can run even when the
            // command is disabled.
            if (!this.CanStartApp(spy)) return;

            using (var monitor = this.DialogService.CreateTaskMonitor(AppGlobals.ApplicationName)) {
                // reset notifications
                this.Notifications.ClearNotification(NotificationIds.AppError);

                try {
                    // attempt activating the selected application
                    var node = (AppNode)this.Explorer.SelectedNode;
                    await node.AppManager.ActivateAppAsync(node.App, spy, monitor);
                }
                catch (OperationCanceledException) { // canceled
                }
                catch (Exception e) { // application activation failed
                    // Any failure other than cancellation replaces the single AppError
                    // notification cleared before the attempt.
                    this.Notifications.AddNotification(NotificationIds.AppError, NotificationStatus.Error, Resources.Res.Message_ActivateAppFailed, ExceptionHelper.GetErrorMessage(e));
                }
            }
        }
    }
}
