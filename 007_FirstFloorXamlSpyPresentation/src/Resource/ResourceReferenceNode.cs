/*
 * Shows a resource reached through a markup extension that refers to it. The node offers only
 * properties, adds the extension's text to the base property sheet, and uses the explorer's
 * go-to-resource command as its default command.
 */
using FirstFloor.XamlSpy.Xaml;
using FirstFloor.XamlSpy.ComponentModel;
using System.ComponentModel;
using FirstFloor.XamlSpy.Properties;

namespace FirstFloor.XamlSpy.Presentation.Resource
{
	public class ResourceReferenceNode : ResourceNode, IResourceReferenceNode
	{
		private readonly XamlMarkupExtension extension;

		internal static readonly PropertyDefinition ExtensionDefinition = PropertyDefinition.Create(
			Strings.ResourceReferenceExtensionPropertyDisplayName,
			null,
			Strings.ResourcePropertyCategoryDisplayName,
			null,
			Strings.ResourceReferenceExtensionPropertyDescription,
			null,
			true, false, true, null);

		public ResourceReferenceNode(IHierarchicalViewModel owner, XamlResourceService service, XamlResource resource, XamlMarkupExtension extension)
			: base(owner, service, resource)
		{
			this.extension = extension;
			Capabilities = NodeCapabilities.Properties;
		}

		public override System.Windows.Input.ICommand DefaultCommand
		{
			// Expects the owner to be an ExplorerViewModel; the cast throws for any other owner.
			get { return ((ExplorerViewModel)Owner).Resource.GotoResourceCommand; }
		}

		protected override PropertyCollection LoadProperties()
		{
			PropertyCollection properties = base.LoadProperties();

			// An empty extension adds no row, leaving just the base properties.
			if (!extension.IsEmpty())
			{
				properties.AddProperty(ExtensionDefinition, extension.ToString());
			}

			return properties;
		}


		/// <summary>
		/// Exposes the node's DisplayName through the interface, which the Uses sort in
		/// ResourceNode.LoadNodes reads.
		/// </summary>
		string IResourceReferenceNode.DisplayName
		{
			get { return DisplayName; }
			set { DisplayName = value; }
		}
	}
}
