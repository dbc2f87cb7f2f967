/*
 * Presents one XAML resource as a tree node with a property sheet and child groups. The
 * constructor keeps the service and the resource, plus its style form if it has one, and works out
 * the names shown for the node, its key and its source location. LoadProperties lists the key,
 * value type and defining dictionary, and adds the target type and default/implicit flags for
 * styles. LoadNodes yields up to three groups: the BasedOn style, the resources this one
 * references, and a node for resources using its key. GetResourceNode turns each referencing
 * extension into a resolved reference, a theme container or an unresolved node, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FirstFloor.XamlSpy.Xaml;
using FirstFloor.XamlSpy.ComponentModel;
using System.ComponentModel;
using FirstFloor.XamlSpy.Properties;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.Resource
{
	public class ResourceNode : Node, ISourceCodeNode
	{
		private readonly XamlResourceService resourceService;
		private readonly XamlResource resource;
		/// <summary>
		/// Null unless the resource is a XamlStyleResource; every style-specific branch below tests
		/// it.
		/// </summary>
		private readonly XamlStyleResource styleResource;

		/// <summary>
		/// Definitions shared by all nodes for the property sheet; the three in the style category
		/// are added only for style resources.
		/// </summary>
		private static readonly PropertyDefinition KeyDefinition = PropertyDefinition.Create(
			Strings.ResourceKeyPropertyDisplayName,
			null,
			Strings.ResourcePropertyCategoryDisplayName,
			null,
			Strings.ResourceKeyPropertyDescription,
			null,
			true, false, true, null);

		private static readonly PropertyDefinition ValueTypeDefinition = PropertyDefinition.Create(
			Strings.ResourceValuePropertyDisplayName,
			null,
			Strings.ResourcePropertyCategoryDisplayName,
			null,
			Strings.ResourceValuePropertyDescription,
			null,
			true, false, true, null);

		private static readonly PropertyDefinition DefinitionDefinition = PropertyDefinition.Create(
			Strings.ResourceDefinitionPropertyDisplayName,
			null,
			Strings.DefinitionPropertyCategoryDisplayName,
			null,
			Strings.ResourceDefinitionPropertyDescription,
			null,
			true, false, true, null);

		private static readonly PropertyDefinition TargetTypeDefinition = PropertyDefinition.Create(
			Strings.ResourceStyleTargetTypePropertyDisplayName,
			null,
			Strings.StylePropertyCategoryDisplayName,
			null,
			Strings.ResourceStyleTargetTypePropertyDescription,
			null,
			true, false, true, null);

		private static readonly PropertyDefinition DefaultStyleDefinition = PropertyDefinition.Create(
			Strings.ResourceStyleDefaultStylePropertyDisplayName,
			null,
			Strings.StylePropertyCategoryDisplayName,
			null,
			Strings.ResourceStyleDefaultStylePropertyDescription,
			null,
			true, false, true, null);

		private static readonly PropertyDefinition ImplicitStyleDefinition = PropertyDefinition.Create(
			Strings.ResourceStyleImplicitStylePropertyDisplayName,
			null,
			Strings.StylePropertyCategoryDisplayName,
			null,
			Strings.ResourceStyleImplicitStylePropertyDescription,
			null,
			true, false, true, null);

		public ResourceNode(IHierarchicalViewModel owner, XamlResourceService service, XamlResource resource) : base(owner)
		{
			resourceService = service;
			this.resource = resource;
			styleResource = resource as XamlStyleResource;

			DisplayName = resource.TypeName.Name;

			// a hack to prevent wrong names for implicit styles
			ResourceKeyDisplayName = resource.Key;
			// A keyless style shows its target type instead, so a style targeting Button with no
			// key displays Button.
			if (styleResource != null && styleResource.Key == null)
			{
				ResourceKeyDisplayName = styleResource.TargetTypeName.Name;
			}

			// Without source info, SourceCodeDisplayName stays null.
			if (resource.SourceInfo != null)
			{
				SourceCodeDisplayName = TextFormatter.Format(Strings.SourceCodeNodeDisplayNameFormat, resource.SourceInfo.FileName, resource.SourceInfo.LineNumber);
			}
		}

		public bool DisplayKeyOnly { get; protected set; }

		public string ResourceKeyDisplayName { get; protected set; }

		public string SourceCodeDisplayName { get; private set; }

		public SourceInfo SourceCode
		{
			get { return resource.SourceInfo; }
		}

		internal XamlResource GetResource()
		{
			return resource;
		}

		internal XamlResourceService GetResourceService()
		{
			return resourceService;
		}

		protected override PropertyCollection LoadProperties()
		{
			PropertyCollection properties = new PropertyCollection(null);

			properties.AddProperty(KeyDefinition, resource.Key);
			properties.AddProperty(ValueTypeDefinition, resource.TypeName);
			// Expects the resource's owner to be a XamlResourceDictionaryReference; any other
			// owner makes the cast throw.
			properties.AddProperty(DefinitionDefinition, DisplayNames.GetDisplayName(((XamlResourceDictionaryReference)resource.Owner).Source, true));

			if (styleResource != null)
			{
				properties.AddProperty(TargetTypeDefinition, styleResource.TargetTypeName);
				// Booleans are shown as the localized Yes/No message box captions.
				properties.AddProperty(DefaultStyleDefinition, (styleResource.IsDefaultStyle ? Strings.MessageBoxYesTitle : Strings.MessageBoxNoTitle));
				properties.AddProperty(ImplicitStyleDefinition, (styleResource.IsImplicitStyle ? Strings.MessageBoxYesTitle : Strings.MessageBoxNoTitle));
			}

			return properties;
		}

		protected override IEnumerable<Node> LoadNodes()
		{
			// Only styles with a non-empty BasedOn get this group, which holds a single node for
			// the base style.
			if (styleResource != null && !styleResource.BasedOnResourceExtension.IsEmpty())
			{
				yield return new ContainerNode(Owner, Strings.CategoryStyleBasedOn, new[] { GetResourceNode(styleResource.BasedOnResourceExtension) });
			}

			// try to resolve all the depending static resources
			if (resource.DependentResourceExtensions.Any())
			{
				// Each extension is paired with its node, then sorted by display name descending,
				// then by Uri and source location, all read through the node's
				// IResourceReferenceNode view; only the nodes reach the container.
				yield return new ContainerNode(Owner, Strings.CategoryUses, resource.DependentResourceExtensions
					.Select(GetReferenceNodeTuple)
					.Select(_ => new { Item = _, Reference = _.Item2 as IResourceReferenceNode })
					.OrderByDescending(_ => _.Reference.DisplayName)
					.ThenBy(_ => _.Reference.Uri)
					.ThenBy(_ => _.Reference.SourceCodeDisplayName)
					.Select(_ => _.Item.Item2));
			}

			// A keyless resource, such as an implicit style, has no key to search for, so it gets
			// no UsedByNode.
			if (resourceService != null && resource.Key != null)
			{
				yield return new UsedByNode(Owner, resourceService, resource.Key);
			}
		}

		private Node GetResourceNode(XamlMarkupExtension extension)
		{
			// Looks the resource up by the extension's first argument; a match yields a reference
			// node for that resource.
			XamlResource referencedResource = resourceService.ResolveResource(extension.FirstArgument);
			if (referencedResource != null)
			{
				return new ResourceReferenceNode(Owner, resourceService, referencedResource, extension);
			}

			// An unresolved theme dictionary extension gets a container instead; any other miss
			// becomes an unresolved node.
			if (extension.ExtensionType == XamlResourceService.ThemeDictionaryExtensionName)
			{
				return new ThemeResourceReferenceContainerNode(Owner, resourceService, extension);
			}

			return new UnresolvedResourceReferenceNode(Owner, resourceService, extension);
		}

		/// <summary>
		/// Pairs the extension with its node for the query in LoadNodes.
		/// </summary>
		private Tuple<XamlMarkupExtension, Node> GetReferenceNodeTuple(XamlMarkupExtension extension)
		{
			return new Tuple<XamlMarkupExtension, Node>(extension, GetResourceNode(extension));
		}
	}
}
