using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using FirstFloor.XamlSpy;

/// <summary>
/// What the inspector learns about a type of the inspected app: a numeric id that stays fixed for
/// the process, its XAML name, its properties and how its values are edited. One instance per type.
/// </summary>
internal sealed class TypeMetadata
{
    private const string PresentationXmlns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

    private static readonly object syncRoot = new object();
    private static readonly Dictionary<Type, TypeMetadata> byType = new Dictionary<Type, TypeMetadata>();
    private static readonly List<TypeMetadata> byId = new List<TypeMetadata>();

    private readonly Type type;
    private readonly int id;
    private MemberInfoEntry[] properties;
    private MemberInfoEntry[] members;

    private TypeMetadata(Type type, int id)
    {
        this.type = type;
        this.id = id;
    }

    public static TypeMetadata GetOrCreate(Type type)
    {
        return FromType(type);
    }

    /// <summary>
    /// Ids are handed out in the order types are first seen, starting at 1.
    /// </summary>
    public static TypeMetadata FromType(Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException("type");
        }
        lock (syncRoot)
        {
            TypeMetadata metadata;
            if (!byType.TryGetValue(type, out metadata))
            {
                metadata = new TypeMetadata(type, byId.Count + 1);
                byType.Add(type, metadata);
                byId.Add(metadata);
            }
            return metadata;
        }
    }

    /// <summary>
    /// Returns null for an id that was never handed out.
    /// </summary>
    public static TypeMetadata FromId(int id)
    {
        lock (syncRoot)
        {
            return id > 0 && id <= byId.Count ? byId[id - 1] : null;
        }
    }

    public int GetId()
    {
        return id;
    }

    public Type GetClrType()
    {
        return type;
    }

    /// <summary>
    /// The name as XAML writes it: the plain name for types of the presentation namespace, a
    /// clr-namespace name for other public types, and "UnknownObject" for the rest.
    /// </summary>
    public string GetXamlTypeName()
    {
        if (!type.IsVisible)
        {
            return "UnknownObject " + type.Name;
        }
        bool isPresentationType = type.Assembly.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), false)
            .Cast<XmlnsDefinitionAttribute>()
            .Any(a => a.XmlNamespace == PresentationXmlns && a.ClrNamespace == type.Namespace);
        if (isPresentationType)
        {
            return TypeMemberCollector.GetCSharpName(type);
        }
        return string.Format("clr-namespace:{0};assembly={1}:{2}", type.Namespace, type.Assembly.GetName().Name, TypeMemberCollector.GetCSharpName(type));
    }

    public bool IsNullable()
    {
        return Nullable.GetUnderlyingType(type) != null;
    }

    public Type GetNullableUnderlyingType()
    {
        return Nullable.GetUnderlyingType(type);
    }

    public bool IsDependencyObject()
    {
        return typeof(DependencyObject).IsAssignableFrom(type);
    }

    public IEnumerable<MemberInfoEntry> zs()
    {
        return GetProperties();
    }

    public CollectionType GetCollectionType()
    {
        if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type))
        {
            return CollectionType.None;
        }
        if (typeof(IList).IsAssignableFrom(type) && !type.IsArray)
        {
            return CollectionType.EditableCollection;
        }
        return CollectionType.ReadOnlyCollection;
    }

    /// <summary>
    /// The values a property of this type offers to pick from; null when there is no list.
    /// </summary>
    public IEnumerable<string> GetStandardValues()
    {
        StandardValueSet values;
        if (CollectionValueLookup.TryGetConverter(IsNullable() ? GetNullableUnderlyingType() : type, out values))
        {
            return values.HandledTypeNames;
        }
        return null;
    }

    public bool GetStandardValuesExclusive()
    {
        StandardValueSet values;
        return CollectionValueLookup.TryGetConverter(IsNullable() ? GetNullableUnderlyingType() : type, out values) && values.SupportsStandardValuesSet;
    }

    /// <summary>
    /// The item type of a collection, from its IEnumerable&lt;T&gt; interface; null for other types.
    /// </summary>
    public TypeMetadata GetItemType()
    {
        if (GetCollectionType() == CollectionType.None)
        {
            return null;
        }
        Type itemType = type.IsArray ? type.GetElementType() : type.GetInterfaces().Concat(new[] { type })
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            .Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
        return FromType(itemType ?? typeof(object));
    }

    /// <summary>
    /// The base types, nearest first, ending with object.
    /// </summary>
    public IEnumerable<TypeMetadata> GetBaseTypes()
    {
        for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
        {
            yield return FromType(baseType);
        }
    }

    /// <summary>
    /// True when a value of this type can't be written as text.
    /// </summary>
    public bool HasNoTextForm()
    {
        StandardValueSet converter;
        return type != typeof(object) && !CollectionValueLookup.TryGetConverter(IsNullable() ? GetNullableUnderlyingType() : type, out converter);
    }

    /// <summary>
    /// The public instance properties, inherited ones included.
    /// </summary>
    public IEnumerable<MemberInfoEntry> GetProperties()
    {
        if (properties == null)
        {
            properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => MemberInfoEntry.FromProperty(p))
                .ToArray();
        }
        return properties;
    }

    /// <summary>
    /// The properties followed by the attached properties this type declares.
    /// </summary>
    public IEnumerable<MemberInfoEntry> GetMembers()
    {
        if (members == null)
        {
            var attached = type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(DependencyProperty))
                .Select(f => MemberInfoEntry.FromAttachedProperty(type, (DependencyProperty)f.GetValue(null)))
                .Where(m => m != null);
            members = GetProperties().Concat(attached).ToArray();
        }
        return members;
    }
}
