using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Presentation.Media;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Presentation.Apps {
    /// <summary>
    /// Provides a base implementation of a view-model that can show a page
    /// containing a list of apps.
    /// </summary>
    public abstract class AppListPageViewModelBase : WizardPageViewModel, IHierarchicalViewModel {
        // fields
        private Node selectedNode;
        private bool isLoading;
        private bool showNoApps;
        private string errorMessage;
        private NodeCollection rootNodes = new NodeCollection();
        [Import]
        private IDialogService DialogService { get; set; }
        [Import]
        private NotificationViewModel Notifications { get; set; }
        [Import(typeof(IconCache))]
        private IIconProvider IconProvider { get; set; }
        [Import]
        private CompositionContainer Composition { get; set; }

        /// <summary>
        /// Initializes a new instance of the AppListPageViewModelBase class.
        /// </summary>
        protected AppListPageViewModelBase() {
            // create non import-based members
            this.RefreshCommand = new DisplayableCommand() {
                DisplayName = Resources.Res.RefreshCommand_Label,
                Command = new RelayCommand((d) => this.RefreshAsync(), (d) => this.CanRefresh())
            };
        }

        /// <summary>
        /// Gets the root nodes.
        /// </summary>
        public NodeCollection RootNodes {
            get { return this.rootNodes; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'no apps' message should be shown.
        /// </summary>
        public bool ShowNoApps {
            get { return showNoApps; }
            set {
                if (showNoApps != value) {
                    showNoApps = value;
                    base.OnPropertyChanged("ShowNoApps");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the application list is loading.
        /// </summary>
        public bool IsLoading {
            get { return this.isLoading; }
            set {
                if (this.isLoading != value) {
                    this.isLoading = value;
                    base.OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// Gets or sets the error message of the last refresh operation.
        /// </summary>
        public string ErrorMessage {
            get { return this.errorMessage; }
            set {
                if (this.errorMessage != value) {
                    this.errorMessage = value;
                    base.OnPropertyChanged("ErrorMessage");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected node.
        /// </summary>
        public Node SelectedNode {
            get { return this.selectedNode; }
            set {
                if (this.selectedNode != value) {
                    this.selectedNode = value;
                    base.OnPropertyChanged("SelectedNode");
                }
            }
        }

        /// <summary>
        /// Returns whether the application list can be refreshed.
        /// </summary>
        public bool CanRefresh() {
            return !this.IsLoading;
        }
        /// <summary>
        /// Starts a task to refresh the application list.
        /// </summary>
        public async void RefreshAsync() {
            // Guards against a second refresh starting while one is running; RefreshCommand is
            // also disabled through CanRefresh, but RefreshAsync is public and can be called
            // directly.
            if (this.isLoading) return;

            // prepare UI
            this.ShowNoApps = false;
            // IsLoading is raised before any await, so CanRefresh already returns false for the
            // rest of this call.
            this.IsLoading = true;
            this.ErrorMessage = null;
            // The list and the selection are cleared up front, so an error or a null result leaves
            // an empty list rather than stale nodes.
            this.RootNodes.Clear();

            // clear selected node
            this.SelectedNode = null;

            // GetRootNodes runs on a worker thread, but the awaited continuation resumes on the
            // calling context, so the RootNodes.Add calls and property setters below run where
            // RefreshAsync was called.
            try {
                // determine nodes
                var nodes = await Task.Factory.StartNew(() => this.GetRootNodes());

                // set data context
                if (nodes != null) {
                    // A null result from GetRootNodes is treated as an empty list, which makes
                    // ShowNoApps true.
                    foreach (var node in nodes) {
                        this.RootNodes.Add(node);
                    }
                }

                // update UI
                this.ShowNoApps = !this.RootNodes.OfType<AppNode>().Any();
            }
            catch (Exception e) { // exception while determining apps to list
                // Any exception from GetRootNodes is caught here and only its message is kept;
                // ShowNoApps stays false, so the error replaces the 'no apps' message.
                this.ErrorMessage = e.Message;
            }

            // update UI
            this.IsLoading = false;
            (this.RefreshCommand.Command as RelayCommand).OnCanExecuteChanged();
        }

        /// <summary>
        /// Returns whether the selected application can be activated.
        /// </summary>
        /// <param name="manager">The app manager that should manage the activation.</param>
        /// <param name="spy">A value indicating whether the app should automatically be spied.</param>
        protected bool CanActivateSelectedApp(Platforms.AppManager manager, bool spy) {
            var selected = this.SelectedNode as AppNode;
            // Returns false when nothing is selected, the selection is not an app, or no manager
            // is given.
            return selected != null && manager != null && manager.CanActivate(selected.App, spy);
        }
        /// <summary>
        /// Starts a task to activate the selected application.
        /// </summary>
        /// <param name="manager">The app manager that should manage the activation.</param>
        /// <param name="spy">A value indicating whether the app should automatically be spied.</param>
        protected async void ActivateSelectedAppAsync(Platforms.AppManager manager, bool spy) {
            // The monitor is disposed when activation completes, is canceled or fails, because the
            // await sits inside the using block.
            using (var monitor = this.DialogService.CreateTaskMonitor(AppGlobals.ApplicationName)) {
                // reset notifications
                this.Notifications.ClearNotification(NotificationIds.AppError);

                // This method does not check CanActivateSelectedApp itself, so a null manager or a
                // selection that is not an AppNode throws inside the try and is reported as an
                // activation error.
                try {
                    // attempt activating the selected application
                    var selected = this.SelectedNode as AppNode;
                    await manager.ActivateAppAsync(selected.App, spy, monitor);
                }
                catch (OperationCanceledException) { // canceled
                }
                catch (Exception e) { // application activation failed
                    // Cancellation is ignored, but any other failure replaces the AppError
                    // notification cleared above, so only the latest error is shown.
                    this.Notifications.AddNotification(NotificationIds.AppError, NotificationStatus.Error, Resources.Res.Message_ActivateAppFailed, ExceptionHelper.GetErrorMessage(e));
                }
            }
        }

        /// <summary>
        /// Returns whether the specified node can be shown.
        /// </summary>
        /// <param name="node">The node to show.</param>
        public bool IsNodeInView(Node node) {
            // All nodes are shown; this view-model applies no filter.
            return true;
        }
        /// <summary>
        /// Performs actions before the specified node is removed.
        /// </summary>
        /// <param name="node">The node to be removed.</param>
        public void OnBeforeRemoveNode(Node node) {
        }
        /// <summary>
        /// Returns the icon with the specified name.
        /// </summary>
        /// <param name="name">The icon name.</param>
        public ImageSource GetIcon(string name) {
            // Icons are only available once the IconCache import has been satisfied; before that
            // every lookup yields null.
            return (this.IconProvider != null) ? this.IconProvider.GetIcon(name) : null;
        }

        /// <summary>
        /// Retrieves the root nodes. This method is executed on a background thread.
        /// </summary>
        protected abstract Node[] GetRootNodes();
    }
}
