/*
 * Serves as the exported view model behind the user-interface explorer. It offers commands to go
 * to source, reload a UI tree, sync the selected element, toggle attached properties and view an
 * object's XAML. After composition, OnImportsSatisfied subscribes to the local callback service,
 * so selection and tree-change events from a connected client update the explorer's node tree.
 * OnClientConnected and OnClientDisconnected attach and detach a handler that writes property
 * changes back to source. The attached-property flag also drives IPropertyFilter.IsVisible, so
 * toggling it re-filters the explorer's properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Proxy;
using FirstFloor.XamlSpy.Services.UI.Events;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.UserInterface
{
    [Export]
    public class UserInterfaceViewModel : NotifyPropertyChanged, IPropertyFilter, IPartImportsSatisfiedNotification
    {
        private UICallbackService callbackService;
        /// <summary>
        /// Starts true, so attached properties are shown until toggled; IPropertyFilter.IsVisible
        /// reads this field directly.
        /// </summary>
        private bool includeAttachedProperties = true;
        /// <summary>
        /// True only while OnElementSelected applies a client's selection to the tree; changes are
        /// raised through property change so views can observe them.
        /// </summary>
        private bool isElementSelectionMuted;

        public UserInterfaceViewModel()
        {
            GotoSourceCommand = new RelayCommand(GotoSource, CanGotoSource);
            ReloadUICommand = new RelayCommand(ReloadUI, CanReloadUI);
            SyncSelectedElementCommand = new RelayCommand(SyncSelectedElementAsync, CanSyncSelectedElement);
            // The toggle is the only command without a can-execute check, so it is always enabled.
            ToggleAttachedPropertiesCommand = new RelayCommand(parameter => IncludeAttachedProperties = !IncludeAttachedProperties);
            ViewXamlCommand = new RelayCommand(ViewXamlAsync, CanViewXaml);
        }



        [Import]
        private ExplorerViewModel Explorer { get; set; }
       
        [Import]
        private NotificationViewModel NotificationService { get; set; }

        [Import]
        private IFileService FileService { get; set; }

        [Import]
        private Config Config { get; set; }

        /// <summary>
        /// AllowDefault lets composition succeed without a source-code service; every
        /// source-related member checks it for null and then does nothing or reports false.
        /// </summary>
        [Import(AllowDefault = true)]
        public ISourceCodeService SourceCodeService { get; private set; }

        public ICommand GotoSourceCommand { get; private set; }

        public ICommand ReloadUICommand { get; private set; }

        public ICommand SyncSelectedElementCommand { get; private set; }

        public ICommand ToggleAttachedPropertiesCommand { get; private set; }

        public ICommand ViewXamlCommand { get; private set; }

        public bool IncludeAttachedProperties
        {
            get { return includeAttachedProperties; }
            set
            {
                if (includeAttachedProperties != value)
                {
                    includeAttachedProperties = value;
                    this.OnPropertyChanged(o => o.IncludeAttachedProperties);
                    // Reloads the Properties capability so the new value is applied through
                    // IPropertyFilter.IsVisible.
                    Explorer.RefreshNode(NodeCapabilities.Properties);
                }
            }
        }

        public bool IsElementSelectionMuted
        {
            get { return isElementSelectionMuted; }
            set
            {
                if (isElementSelectionMuted != value)
                {
                    isElementSelectionMuted = value;
                    this.OnPropertyChanged(o => o.IsElementSelectionMuted);
                }
            }
        }

        /// <summary>
        /// MEF calls this after all imports are set, the earliest point at which Explorer can
        /// supply the callback service.
        /// </summary>
        public void OnImportsSatisfied()
        {
            callbackService = Explorer.GetLocalService<UICallbackService>();
            callbackService.ElementSelected += OnElementSelected;
            callbackService.TreeChanged += OnTreeChanged;
        }

        internal async void OnClientConnected(ClientEventArgs args)
        {
            // The newly connected app's selected element is synced only when exactly one root node
            // exists; failures are swallowed so the subscription below still happens.
            if (Explorer.RootNodes.Count == 1)
            {
                try
                {
                    var userInterfaceNode = await Explorer.GetConnectedAppViewNodeAsync<UserInterfaceNode>(args.Client.ClientId);
                    if (userInterfaceNode != null)
                    {
                        await userInterfaceNode.SyncSelectedElementAsync();
                    }
                }
                catch (Exception) { }
            }
            // Paired with the removal in OnClientDisconnected, so each connected client raises
            // updates into OnPropertyValueUpdated only while connected.
            args.Client.GetUIServiceProxy().PropertyValueUpdated += OnPropertyValueUpdated;
        }

        internal void OnClientDisconnected(ClientEventArgs args)
        {
            args.Client.GetUIServiceProxy().PropertyValueUpdated -= OnPropertyValueUpdated;
        }

        private void OnPropertyValueUpdated(object sender, PropertyValueUpdatedEventArgs e)
        {
            // A value changed in the running app is written back to source only when auto-update
            // is configured and a source service was imported.
            if (!Config.Explorer.AutoUpdateSource || SourceCodeService == null)
            {
                return;
            }

            var node = Explorer.SelectedNode as DependencyObjectNode;
            // Only updates for the element selected in the explorer are applied, matched by
            // DependencyId; an update for id 7 is ignored while id 5 is selected.
            if (node == null || node.DependencyObject.Id.DependencyId != e.Id.DependencyId)
            {
                return;
            }

            var sourceCode = node.SourceCode;
            // The source service also decides, per solution path, whether it can auto-update that
            // source.
            if (sourceCode != null && sourceCode.IsFilePathValid && SourceCodeService.SupportsAutoUpdate(sourceCode.SolutionPath))
            {
                SourceCodeService.UpdateSource(sourceCode, e.PropertyName, e.PropertyValue);
            }
        }

        private async void OnElementSelected(object sender, ElementSelectedEventArgs e)
        {
            var userInterfaceNode = await Explorer.GetConnectedAppViewNodeAsync<UserInterfaceNode>(e.ClientId);
            if (userInterfaceNode == null)
            {
                return;
            }

            try
            {
                // Muting spans the whole async selection and is cleared in finally, so neither an
                // exception nor a failed selection leaves it set.
                IsElementSelectionMuted = true;
                // Configuration decides whether the tree collapses before selecting and whether
                // navigation to source follows.
                await userInterfaceNode.SelectNodeAsync(e.SelectionPath, Config.Explorer.AutoCollapseAll, Config.Explorer.AutoGotoSource);
            }
            catch (Exception) { }
            finally
            {
                IsElementSelectionMuted = false;
            }
        }

        private async void OnTreeChanged(object sender, TreeChangedEventArgs e)
        {
            var userInterfaceNode = await Explorer.GetConnectedAppViewNodeAsync<UserInterfaceNode>(e.ClientId);
            if (userInterfaceNode == null)
            {
                return;
            }

            // A reset rebuilds the whole child tree, so deleted and new-parent ids are not
            // examined.
            if (e.IsReset)
            {
                userInterfaceNode.Refresh(NodeCapabilities.Nodes);
                return;
            }

            var rootNodes = userInterfaceNode.GetNodes();
            if (rootNodes == null)
            {
                return;
            }

            // Depth-first walk with an explicit stack; the roots are pushed in reverse so they pop
            // in their original order, and children are pushed the same way below.
            var pending = new Stack<DependencyObjectNode>(rootNodes.OfType<DependencyObjectNode>().Reverse());
            while (pending.Count > 0)
            {
                var node = pending.Pop();
                var elementId = node.DependencyObject.Id.DependencyId;
                // A deleted element is removed from its parent and its subtree is skipped; a node
                // whose parent is not a DependencyObjectNode is left in place.
                if (e.DeletedElementIds != null && e.DeletedElementIds.Contains(elementId))
                {
                    var parent = node.Parent as DependencyObjectNode;
                    if (parent != null)
                    {
                        parent.RemoveNodes(node);
                        parent.RefreshMenu();
                    }
                    continue;
                }
                // Collapsed nodes drop their children instead of being walked, so their subtrees
                // are not patched.
                if (!node.IsExpanded)
                {
                    node.ClearNodes();
                    continue;
                }
                // An element listed in NewParentIds is reloaded as a whole, and its existing
                // children are not walked.
                if (e.NewParentIds != null && e.NewParentIds.Contains(elementId))
                {
                    node.Refresh(NodeCapabilities.Nodes);
                    continue;
                }
                var childNodes = node.GetNodes();
                if (childNodes != null)
                {
                    foreach (var child in childNodes.OfType<DependencyObjectNode>().Reverse())
                    {
                        pending.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when a source service exists and the parameter is an ISourceCodeNode whose
        /// source code has a valid file path.
        /// </summary>
        public bool CanGotoSource(object parameter)
        {
            if (SourceCodeService != null)
            {
                var sourceNode = parameter as ISourceCodeNode;
                if (sourceNode != null)
                {
                    return sourceNode.SourceCode != null && sourceNode.SourceCode.IsFilePathValid;
                }
            }
            return false;
        }

        public void GotoSource(object parameter)
        {
            GotoSource(parameter as Node, false);
        }

        /// <summary>
        /// When isSelectingElement is true, navigation proceeds only if the service supports
        /// auto-navigation for that solution; explicit calls skip that check.
        /// </summary>
        public void GotoSource(Node node, bool isSelectingElement)
        {
            if (SourceCodeService == null)
            {
                return;
            }

            try
            {
                var sourceNode = node as ISourceCodeNode;
                if (sourceNode != null && sourceNode.SourceCode != null && sourceNode.SourceCode.IsFilePathValid)
                {
                    if (isSelectingElement && !SourceCodeService.SupportsAutoNavigate(sourceNode.SourceCode.SolutionPath))
                    {
                        return;
                    }

                    SourceCodeService.GoToSource(sourceNode.SourceCode);
                    // After navigating, the node becomes the explorer's selection if it is not
                    // already selected.
                    if (!node.IsSelected)
                    {
                        Explorer.SelectedNode = node;
                    }
                }
            }
            catch (Exception ex)
            {
                // Navigation errors become an error notification instead of propagating to the
                // command caller.
                NotificationService.AddNotification(NotificationIds.MiscError, NotificationStatus.Error, Resources.CouldNotNavigateToSourceMessage, ExceptionHelper.GetErrorMessage(ex));
            }
        }

        public bool CanReloadUI(object parameter)
        {
            return parameter is DependencyObjectNode || parameter is UserInterfaceNode;
        }

        public void ReloadUI(object parameter)
        {
            UserInterfaceNode userInterfaceNode;
            var dependencyObjectNode = parameter as DependencyObjectNode;
            if (dependencyObjectNode != null)
            {
                // For an element node, the first UserInterfaceNode among its ancestors is
                // reloaded; if there is none, nothing happens.
                userInterfaceNode = dependencyObjectNode.Ancestors().OfType<UserInterfaceNode>().FirstOrDefault();
            }
            else
            {
                userInterfaceNode = parameter as UserInterfaceNode;
            }

            if (userInterfaceNode != null)
            {
                userInterfaceNode.Refresh(NodeCapabilities.Nodes);
            }
        }

        public bool CanSyncSelectedElement(object parameter)
        {
            return parameter is DependencyObjectNode;
        }

        public async void SyncSelectedElementAsync(object parameter)
        {
            // Re-checks the parameter because a command can be executed without CanExecute being
            // consulted first.
            if (!CanSyncSelectedElement(parameter))
            {
                return;
            }

            try
            {
                // The client id of the node's service locates that client's UserInterfaceNode,
                // whose selected element is then synced.
                var clientId = ((DependencyObjectNode)parameter).Service.Client.ClientId;
                var userInterfaceNode = await Explorer.GetConnectedAppViewNodeAsync<UserInterfaceNode>(clientId);
                if (userInterfaceNode != null)
                {
                    await userInterfaceNode.SyncSelectedElementAsync();
                }
            }
            catch (Exception ex)
            {
                NotificationService.AddNotification(NotificationIds.MiscError, NotificationStatus.Error, Resources.CouldNotSynchronizeSelectedElementMessage, ExceptionHelper.GetErrorMessage(ex));
            }
        }


        public bool CanViewXaml(object parameter)
        {
            // Depends on the explorer's selection, not on the parameter, which ViewXamlAsync also
            // ignores apart from this check.
            return Explorer.SelectedNode is DependencyObjectNode;
        }

        public async void ViewXamlAsync(object parameter)
        {
            if (!CanViewXaml(parameter))
            {
                return;
            }

            if (global::dn.arb().arc())
            {
                NotificationService.ShowExpressEditionLimitation(Resources.RetrievingObjectXamlFailedMessage);
                return;
            }

            try
            {
                var node = (DependencyObjectNode)Explorer.SelectedNode;
                // The selected node's service fetches XAML by the object's DependencyId, and the
                // result opens as a string titled with the object's type name.
                var xaml = await node.Service.GetXamlAsync(node.DependencyObject.Id.DependencyId, 250);
                var title = TextFormatter.Format(Resources.XamlRetrievedMessage, node.DependencyObject.TypeName);

                FileService.OpenString(xaml, title, false, false);
            }
            catch (Exception ex)
            {
                // Retrieval or opening errors are reported as an error notification.
                NotificationService.AddNotification(NotificationIds.MiscError, NotificationStatus.Error, Resources.CouldNotRetrieveObjectXamlMessage, ExceptionHelper.GetErrorMessage(ex));
            }
        }


        /// <summary>
        /// Hides attached properties while the toggle is off; all other properties stay visible.
        /// </summary>
        bool IPropertyFilter.IsVisible(PropertyDefinition definition, PropertyCollection properties)
        {
            return !definition.IsAttachedProperty || includeAttachedProperties;
        }
    }
}
