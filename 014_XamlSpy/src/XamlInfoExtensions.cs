/*
 * Converts runtime metadata and live elements into the info types from FirstFloor.XamlSpy: type
 * definitions, base type id lists, property definitions and object summaries. Each method throws
 * ArgumentNullException on a null input. The rest is read through TypeMetadata, MemberInfoEntry,
 * TypeMemberCollector and ElementHelper.
 */
using System;
using System.Linq;
using System.Windows;
using FirstFloor.XamlSpy;

internal static partial class XamlInfoExtensions
{
	public static TypeDefinitionInfo ToTypeInfo(this TypeMetadata typeMetadata)
	{
		if (typeMetadata == null)
		{
			throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878151465));
		}
		TypeDefinitionInfo typeDefinitionInfo = new TypeDefinitionInfo
		{
			TypeId = typeMetadata.GetId(),
			TypeName = TypeMemberCollector.GetCSharpName(typeMetadata.GetClrType()),
			CollectionType = typeMetadata.GetCollectionType(),
			IsDependencyObject = typeMetadata.IsDependencyObject(),
			IsNullable = typeMetadata.IsNullable(),
			Namespace = typeMetadata.GetClrType().Namespace,
			AssemblyFullName = typeMetadata.GetClrType().Assembly.FullName
		};
		// Standard values are copied into an array. StandardValuesExclusive is set only when such
		// a list exists.
		if (typeMetadata.GetStandardValues() != null)
		{
			typeDefinitionInfo.StandardValues = typeMetadata.GetStandardValues().ToArray();
			typeDefinitionInfo.StandardValuesExclusive = typeMetadata.GetStandardValuesExclusive();
		}
		TypeMetadata itemType = typeMetadata.GetItemType();
		if (itemType != null)
		{
			// CollectionMemberValues comes first from a standard value set for the item's CLR
			// type. Only when that gives no names, and the item type is creatable, is a single
			// type name offered instead.
			if (CollectionValueLookup.TryGetConverter(itemType.GetClrType(), out StandardValueSet collectionValues))
			{
				typeDefinitionInfo.CollectionMemberValues = collectionValues.HandledTypeNames;
			}
			if (typeDefinitionInfo.CollectionMemberValues == null && TypeMemberCollector.IsCreatable(itemType.GetClrType()))
			{
				// For dependency-object item types this uses the formatted type name. Other item
				// types use GetXamlTypeName.
				bool isNotDependencyObject = !TypeMemberCollector.IsAssignableFrom(typeof(DependencyObject), itemType);
				typeDefinitionInfo.CollectionMemberValues = new string[1] { isNotDependencyObject ? itemType.GetXamlTypeName() : TypeMemberCollector.GetCSharpName(itemType.GetClrType()) };
			}
		}
		return typeDefinitionInfo;
	}

	public static BaseTypeDefinitionInfo ToBaseTypeInfo(this TypeMetadata typeMetadata)
	{
		if (typeMetadata == null)
		{
			throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878151460));
		}
		// Base type ids come from mapping each base type through a selector delegate that is
		// created once and kept in DelegateCache.
		return new BaseTypeDefinitionInfo
		{
			TypeId = typeMetadata.GetId(),
			BaseTypeIds = typeMetadata.GetBaseTypes().Select(DelegateCache.SelectTypeId ?? (DelegateCache.SelectTypeId = new Func<TypeMetadata, int>(DelegateCache.Instance.ru))).ToArray()
		};
	}

	public static PropertyDefinitionInfo ToPropertyInfo(this MemberInfoEntry property)
	{
		if (property == null)
		{
			throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878151447));
		}
		TypeMetadata ownerType = property.GetOwnerType();
		TypeMetadata propertyType = property.GetPropertyType();
		// IsReadOnly is true when the property itself is read-only or when HasNoTextForm holds for
		// its type.
		return new PropertyDefinitionInfo
		{
			PropertyName = property.GetName(),
			PropertyCategory = property.GetCategory(),
			PropertyDescription = property.GetDescription(),
			PropertyTypeId = propertyType.GetId(),
			OwnerTypeId = ownerType.GetId(),
			IsReadOnly = (property.IsReadOnly() || propertyType.HasNoTextForm()),
			DefaultValueString = property.GetDefaultValueText()
		};
	}

	public static ObjectInfo ToObjectInfo(this DependencyObject element)
	{
		if (element == null)
		{
			throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878151434));
		}
		TypeMetadata typeMetadata = TypeMetadata.GetOrCreate(element.GetType());
		FrameworkElement frameworkElement = element as FrameworkElement;
		bool hasNewDataContext = false;
		// HasNewDataContext compares DataContext by reference with that of the nearest
		// FrameworkElement ancestor. With no such ancestor, any non-null DataContext counts as
		// new. Elements that are not FrameworkElements report false.
		if (frameworkElement != null)
		{
			object dataContext = frameworkElement.DataContext;
			object parentDataContext = null;
			FrameworkElement parent = ElementHelper.GetAncestors(element).OfType<FrameworkElement>().FirstOrDefault();
			if (parent != null)
			{
				parentDataContext = parent.DataContext;
			}
			hasNewDataContext = parentDataContext != dataContext;
		}
		// DescendantCount stops enumerating after 1001 elements, so 1001 means more than 1000 and
		// large trees are not walked in full. IsWindowWithOwnDispatcher is true only for a Window
		// whose Dispatcher differs from the application's, and false when Application.Current is
		// null.
		return new ObjectInfo
		{
			Id = new ObjectIdentifier
			{
				DependencyId = ElementHelper.GetId(element),
				PropertyPath = null
			},
			Name = ElementHelper.GetName(element),
			TypeId = typeMetadata.GetId(),
			TypeName = TypeMemberCollector.GetCSharpName(typeMetadata.GetClrType()),
			DescendantCount = ElementHelper.GetDescendants(element).Take(1001).Count(),
			SourceInfo = XamlMetadata.GetSourceInfo(element),
			HasNewDataContext = hasNewDataContext,
			IsWindowWithOwnDispatcher = (element is Window && Application.Current != null && element.Dispatcher != Application.Current.Dispatcher)
		};
	}

	[Serializable]
	private sealed partial class DelegateCache
	{
		public static Func<TypeMetadata, int> SelectTypeId;

		public static readonly DelegateCache Instance = new DelegateCache();
	}
}
