using System.Windows.Media;

namespace FirstFloor.XamlSpy.Presentation
{
	/// <summary>
	/// Hierarchical view, having a collection of <see cref="Node"/>.
	/// </summary>
	public interface IHierarchicalViewModel
	{
		/// <summary>
		/// Gets the root node collection.
		/// </summary>
		NodeCollection RootNodes { get; }

		/// <summary>
		/// Gets or sets the currently selected node.
		/// </summary>
		Node SelectedNode { get; set; }

		/// <summary>
		/// Gets a value indicating whether the specified node is in the view, i.e. part
		/// of the <see cref="RootNodes"/> collection (related to its children).
		/// </summary>
		/// <param name="node">The node to test.</param>
		/// <returns>True if it's in the view, otherwise false.</returns>
		bool IsNodeInView(Node node);

		/// <summary>
		/// Called when a node is in the view and is about to be removed from the tree.
		/// </summary>
		/// <param name="node">The node to be removed.</param>
		void OnBeforeRemoveNode(Node node);

		/// <summary>
		/// Gets a node icon image source.
		/// </summary>
		/// <param name="name">The icon name</param>
		/// <returns>The image source, or null</returns>
		ImageSource GetIcon(string name);
	}
}
