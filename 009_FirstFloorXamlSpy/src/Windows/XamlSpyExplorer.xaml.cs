/*
 * Code-behind for the explorer tree. The view binds to an ExplorerViewModel imported through MEF,
 * and tree selection is copied into the model's SelectedNode. Double-clicking a leaf runs that
 * leaf's default command. A right-click first selects the item under the mouse, then opens the
 * Visual Studio context menu at the cursor.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.VisualStudio;
using FirstFloor.XamlSpy.Windows;
using Microsoft.VisualStudio.Shell;

namespace FirstFloor.XamlSpy.Windows
{
    public partial class XamlSpyExplorer : XamlSpyControlBase
    {
        // Create CommandID object of the context menu which is owned by the window 
        private static readonly CommandID ContextMenu = new CommandID(CommandSetIds.GuidXamlSpyCmdSet, 1281);

        public XamlSpyExplorer()
        {
            InitializeComponent();
            // Listening for the routed Selected event on the tree catches the selection of any
            // nested item, not only top-level ones.
            treeView.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnTreeViewItemSelectedEvent));
        }

        // Gets sets the already populated tree view model from the MEF container
        [Import]
        ExplorerViewModel TreeViewModel { get; set; }
        
        public override void OnImportsSatisfied()
        {
            DataContext = TreeViewModel;
        }

        void OnTreeViewItemSelectedEvent(object sender, RoutedEventArgs e)
        {
            // Brings the selected tree node into view.
            var item = e.OriginalSource as TreeViewItem;

            if (item != null)
            {
                item.BringIntoView();
            }
        }

        void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The model may still be null if selection changes before MEF has supplied the
            // imports.
            if (TreeViewModel != null)
            {
                TreeViewModel.SelectedNode = treeView.SelectedItem as Node;
            }
        }

        void TreeViewDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            var node = TreeViewModel.SelectedNode;

            // Nodes with children are skipped, as are nodes without a default command.
            if (node != null && !node.HasNodes && node.DefaultCommand != null)
            {
                node.DefaultCommand.Execute(node);
            }
        }

        void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only selects the item under the mouse; no menu is shown here.
            OnMouseRightButtonDown(e);
        }

        void TreeViewPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Selecting first makes the context menu commands act on the item that was clicked.
            OnMouseRightButtonDown(e);

            // Get the OleMenuCommandService object from the VSServiceProvider
            var mcs = ServiceProvider.GetMenuCommandService();

            if (mcs != null)
            {
                // Find the position of the mouse so that we could display the context menu there
                Point pos = PointToScreen(e.GetPosition(this));

                // Screen coordinates are truncated to whole pixels for the shell call.
                mcs.ShowContextMenu(ContextMenu, (int)pos.X, (int)pos.Y);
            }
        }

        private void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            FrameworkElement element;

            // An Inline is not a FrameworkElement, so the walk starts from its parent element
            // instead.
            if (e.OriginalSource is Inline)
            {
                element = ((Inline) e.OriginalSource).Parent as FrameworkElement;
            }
            else
            {
                element = e.OriginalSource as FrameworkElement;
            }

            if (element != null)
            {
                TreeViewItem item = FindVisualParent<TreeViewItem>(element);

                if (item != null)
                {
                    item.IsSelected = true;
                    return;
                }

                // A right-click outside any tree item is marked handled, so the current selection
                // stays.
                e.Handled = true;
            }
        }

        private static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            // Matches the exact type only, so subclasses of T are passed over; the walk ends with
            // null at the root.
            while (obj != null && obj.GetType() != typeof(T))
            {
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            }

            // When no match exists, casting null gives null to the caller.
            return (T)obj;
        }
    }
}
