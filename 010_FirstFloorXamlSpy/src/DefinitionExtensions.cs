/*
 * Flattens type, property and live-object definitions into Info objects holding ids, display names
 * and flags. Type infos collect standard values and, for collection types, the values a member can
 * be chosen from; base-type infos list the ids of the base types; property infos combine the
 * owner's and the property type's ids; object infos summarise a live DependencyObject. Every
 * method throws ArgumentNullException when its source is null.
 */
using System;
using System.Linq;
using FirstFloor.XamlSpy.ComponentModel;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
	/// <summary>
	/// Provides information gathering extensions.
	/// </summary>
	public static class DefinitionExtensions
	{
		public static TypeDefinitionInfo CreateInfo(this TypeDefinition typeDefinition)
		{
			if (typeDefinition == null)
				throw new ArgumentNullException("typeDefinition");

			TypeDefinitionInfo info = new TypeDefinitionInfo
			{
				TypeId = typeDefinition.TypeId,
				TypeName = typeDefinition.Type.DisplayName(),
				CollectionType = typeDefinition.CollectionType,
				IsDependencyObject = typeDefinition.IsDependencyObject,
				IsNullable = typeDefinition.IsNullable,
				Namespace = typeDefinition.TypeInfo.Namespace,
				AssemblyFullName = typeDefinition.TypeInfo.Assembly.FullName,
			};

			// StandardValuesExclusive is copied only when standard values exist; otherwise both
			// stay at their defaults, and ToArray turns the sequence into an array.
			if (typeDefinition.StandardValues != null)
			{
				info.StandardValues = typeDefinition.StandardValues.ToArray();
				info.StandardValuesExclusive = typeDefinition.StandardValuesExclusive;
			}

			// Member values come first from the member type's converter; only when those are null
			// and the type can be instantiated does the info fall back to a single type name.
			TypeDefinition collectionMemberType = typeDefinition.CollectionMemberTypeDefinition;
			if (collectionMemberType != null)
			{
				IConverter converter;
				if (Converters.TryGetConverter(collectionMemberType.Type, out converter))
					info.CollectionMemberValues = converter.StandardValues;

				// Member type can be manually instantiated
				if (info.CollectionMemberValues == null && collectionMemberType.Type.CanInstantiate())
				{
					// XAML element types are offered by display name, other types by full type
					// name.
					bool isXamlType = typeof(DependencyObject).IsAssignableFrom(collectionMemberType);
					info.CollectionMemberValues = new[] { isXamlType ? collectionMemberType.Type.DisplayName() : collectionMemberType.TypeFullName };
				}
			}

			return info;
		}

		/// <summary>
		/// Base types are reduced to their ids, in the order BaseTypes yields them.
		/// </summary>
		public static BaseTypeDefinitionInfo CreateBaseTypeInfo(this TypeDefinition typeDefinition)
		{
			if (typeDefinition == null)
				throw new ArgumentNullException("typeDefinition");

			return new BaseTypeDefinitionInfo
			{
				TypeId = typeDefinition.TypeId,
				BaseTypeIds = typeDefinition.BaseTypes.Select(baseType => baseType.TypeId).ToArray()
			};
		}

		public static PropertyDefinitionInfo CreateInfo(this PropertyDefinition propertyDefinition)
		{
			if (propertyDefinition == null)
				throw new ArgumentNullException("propertyDefinition");

			var ownerTypeDefinition = propertyDefinition.OwnerTypeDefinition;
			var propertyTypeDefinition = propertyDefinition.PropertyTypeDefinition;

			// A property is reported read-only when either the property itself or its type
			// definition is read-only.
			return new PropertyDefinitionInfo
			{
				PropertyName = propertyDefinition.PropertyName,
				PropertyCategory = propertyDefinition.PropertyCategory,
				PropertyDescription = propertyDefinition.PropertyDescription,
				PropertyTypeId = propertyTypeDefinition.TypeId,
				OwnerTypeId = ownerTypeDefinition.TypeId,
				IsReadOnly = propertyDefinition.IsReadOnly || propertyTypeDefinition.IsReadOnly,
				DefaultValueString = propertyDefinition.DefaultValueString
			};
		}

		public static ObjectInfo CreateInfo(this DependencyObject dependencyObject)
		{
			if (dependencyObject == null)
				throw new ArgumentNullException("dependencyObject");

			TypeDefinition typeDefinition = TypeDefinition.GetTypeDefinition(dependencyObject.GetType());

			// Determine whether object has a new data-context (if object has one that differs from its ancestors)
			FrameworkElement frameworkElement = dependencyObject as FrameworkElement;
			bool hasNewDataContext = false;
			if (frameworkElement != null)
			{
				object dataContext = frameworkElement.DataContext;
				object ancestorDataContext = null;
				// The first FrameworkElement that Ancestors yields is compared by reference, so an
				// element with no such ancestor and a non-null DataContext counts as new, one
				// whose DataContext is null and has no ancestor does not, and any
				// non-FrameworkElement always reports false.
				FrameworkElement ancestor = dependencyObject.Ancestors().OfType<FrameworkElement>().FirstOrDefault();
				if (ancestor != null)
					ancestorDataContext = ancestor.DataContext;
				hasNewDataContext = ancestorDataContext != dataContext;
			}
            
			// Take(1001) caps the count, so any larger subtree reports 1001.
			return new ObjectInfo
			{
				Id = new ObjectIdentifier { DependencyId = dependencyObject.GetId(), PropertyPath = null },
				Name = dependencyObject.GetName(),
				TypeId = typeDefinition.TypeId,
				TypeName = typeDefinition.Type.DisplayName(),
				DescendantCount = dependencyObject.Descendants().Take(1001).Count(),
				SourceInfo = XamlMetadata.GetSourceInfo(dependencyObject),
				HasNewDataContext = hasNewDataContext
			};
		}
	}
}
