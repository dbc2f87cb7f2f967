/*
 * Shows a node tree and a nested visualizer view, removing two layout grid rows while the
 * visualizer view model's IsVisible is false and restoring them when it turns true. SetViewModel
 * must run before the handlers that read the view model. Mouse clicks select the tree item under
 * the pointer, the selection is copied into the view model's SelectedNode, and double-clicking a
 * leaf runs its default command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Presentation;
using NLog;

namespace App.Views
{
    public sealed partial class ExplorerView : UserControl
    {
        /// <summary>
        /// Rows 3 and 4 are kept here so they can be taken out of the grid and added back later.
        /// </summary>
        private RowDefinition toolbarRow;
        private RowDefinition separatorRow;
        private ExplorerViewModel info;

        public ExplorerView (  ) {
            InitializeComponent();
            this.toolbarRow = this.LayoutGrid.RowDefinitions[3];
            this.separatorRow = this.LayoutGrid.RowDefinitions[4];

            // AddHandler on the tree catches SelectedEvent as it bubbles up from any nested
            // TreeViewItem.
            this.NodeTree.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(this.OnTreeViewItemSelected));
        }

        public ExplorerViewModel GetViewModel (  ) {
            return this.info;
        }

        internal void SetViewModel(ExplorerViewModel setupInfo)
        {
            this.info = setupInfo;
            this.DataContext = setupInfo;
            this.VisualizerView.SetViewModel(this.info.Visualizer);
            this.info.Visualizer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnChanged);

            // Applied once now because the subscription above only reacts to later changes.
            this.UpdateToolbarVisibility();
        }

        private void UpdateToolbarVisibility (  ) {
            if (this.info.Visualizer.IsVisible) {
                // Add appends at the end, so the toolbar row is restored before the separator; the
                // Contains checks keep either row from being added twice.
                if (!this.LayoutGrid.RowDefinitions.Contains(this.toolbarRow)) {
                    this.LayoutGrid.RowDefinitions.Add(this.toolbarRow);
                }

                if (this.LayoutGrid.RowDefinitions.Contains(this.separatorRow)) {
                    return;
                }

                this.LayoutGrid.RowDefinitions.Add(this.separatorRow);
            } else {
                // Removing a row that is already absent does nothing, so hiding twice leaves the
                // grid unchanged.
                this.LayoutGrid.RowDefinitions.Remove(this.toolbarRow);
                this.LayoutGrid.RowDefinitions.Remove(this.separatorRow);
            }
        }

        private void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                this.UpdateToolbarVisibility();
            }
        }

        private void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
            }
        }

        private void OnTreeSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.GetViewModel() != null)
            {
                ((TreeViewModel)this.GetViewModel()).SelectedNode = NodeTree.SelectedItem as Node;
            }
        }

        private void OnTreeNodeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var node = ((TreeViewModel)this.GetViewModel()).SelectedNode;
            // Only leaf nodes that have a DefaultCommand run it, with the node itself as the
            // parameter.
            if (node != null && !node.HasNodes && node.DefaultCommand != null)
            {
                node.DefaultCommand.Execute(node);
            }
        }

        private void OnTreeNodeRightClick(object sender, MouseButtonEventArgs e)
        {
            this.OnTreeNodeClick(e);
        }

        private void OnTreeNodePreviewDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.OnTreeNodeClick(e);
        }

        /// <summary>
        /// Selecting the item under the pointer updates the tree's selection, which
        /// OnTreeSelectionChanged copies into SelectedNode before OnTreeNodeDoubleClick reads it.
        /// </summary>
        private void OnTreeNodeClick(MouseButtonEventArgs e)
        {
            FrameworkElement element;

            // A text Inline is not a visual, so its parent element, such as a TextBlock, is used
            // as the starting point for the visual-tree walk.
            var inline = e.OriginalSource as System.Windows.Documents.Inline;
            if (inline != null)
            {
                element = inline.Parent as FrameworkElement;
            }
            else
            {
                element = e.OriginalSource as FrameworkElement;
            }

            if (element != null)
            {
                var item = FindParent<TreeViewItem>(element);
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
        }

        private static T FindParent<T>(DependencyObject element) where T : DependencyObject
        {
            // Matches the exact type only, so a subclass of T is skipped; if no ancestor matches,
            // the walk ends at null and null is returned.
            while (element != null && element.GetType() != typeof (T))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return (T) element;
        }

        private void OnSearchEnterDown(object sender, EventArgs e)
        {
            this.GetViewModel().StartSearch();
        }
    }
}
