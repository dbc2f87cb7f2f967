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
			TypeId = typeMetadata.zr(),
			TypeName = TypeMemberCollector.bfs(typeMetadata.bde()),
			CollectionType = typeMetadata.bdo(),
			IsDependencyObject = typeMetadata.zu(),
			IsNullable = typeMetadata.zt(),
			Namespace = typeMetadata.bde().Namespace,
			AssemblyFullName = typeMetadata.bde().Assembly.FullName
		};
		if (typeMetadata.bdm() != null)
		{
			typeDefinitionInfo.StandardValues = typeMetadata.bdm().ToArray();
			typeDefinitionInfo.StandardValuesExclusive = typeMetadata.bdn();
		}
		TypeMetadata itemType = typeMetadata.bdr();
		if (itemType != null)
		{
			if (CollectionValueLookup.aqd(itemType.bde(), out StandardValueSet collectionValues))
			{
				typeDefinitionInfo.CollectionMemberValues = collectionValues.HandledTypeNames;
			}
			if (typeDefinitionInfo.CollectionMemberValues == null && TypeMemberCollector.bfu(itemType.bde()))
			{
				// For dependency-object item types this uses the formatted type name. Other item
				// types use bdf.
				bool isNotDependencyObject = !TypeMemberCollector.alb(typeof(DependencyObject), itemType);
				typeDefinitionInfo.CollectionMemberValues = new string[1] { isNotDependencyObject ? itemType.bdf() : TypeMemberCollector.bfs(itemType.bde()) };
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
		return new BaseTypeDefinitionInfo
		{
			TypeId = typeMetadata.zr(),
			BaseTypeIds = typeMetadata.bdh().Select(DelegateCache.SelectTypeId ?? (DelegateCache.SelectTypeId = new Func<TypeMetadata, int>(DelegateCache.Instance.ru))).ToArray()
		};
	}

	public static PropertyDefinitionInfo ToPropertyInfo(this MemberInfoEntry property)
	{
		if (property == null)
		{
			throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878151447));
		}
		TypeMetadata ownerType = property.bcw();
		TypeMetadata propertyType = property.bcr();
		return new PropertyDefinitionInfo
		{
			PropertyName = property.ym(),
			PropertyCategory = property.yn(),
			PropertyDescription = property.yo(),
			PropertyTypeId = propertyType.zr(),
			OwnerTypeId = ownerType.zr(),
			IsReadOnly = (property.bcx() || propertyType.bdp()),
			DefaultValueString = property.bda()
		};
	}

	public static ObjectInfo ToObjectInfo(this DependencyObject element)
	{
		if (element == null)
		{
			throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878151434));
		}
		TypeMetadata typeMetadata = TypeMetadata.zr(element.GetType());
		FrameworkElement frameworkElement = element as FrameworkElement;
		bool hasNewDataContext = false;
		if (frameworkElement != null)
		{
			object dataContext = frameworkElement.DataContext;
			object parentDataContext = null;
			FrameworkElement parent = ElementHelper.bck(element).OfType<FrameworkElement>().FirstOrDefault();
			if (parent != null)
			{
				parentDataContext = parent.DataContext;
			}
			// Compared by reference. True when this element has its own data context or when it
			// has no parent frame element.
			hasNewDataContext = parentDataContext != dataContext;
		}
		return new ObjectInfo
		{
			Id = new ObjectIdentifier
			{
				DependencyId = ElementHelper.vr(element),
				PropertyPath = null
			},
			Name = ElementHelper.bci(element),
			TypeId = typeMetadata.zr(),
			TypeName = TypeMemberCollector.bfs(typeMetadata.bde()),
			DescendantCount = ElementHelper.vw(element).Take(1001).Count(),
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
