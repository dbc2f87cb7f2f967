using System;
using System.Collections.Generic;
using FirstFloor.XamlSpy;

internal static partial class TypeMemberCollector
{
    public static IEnumerable<MemberInfoEntry> GetAttachedMembers(Type type)
    {
        return GetAssemblyMembers(type);
    }

    public static IEnumerable<MemberInfoEntry> GetMembers(Type type, bool propertiesOnly)
    {
        return GetHierarchyMembers(type, propertiesOnly);
    }

    /// <summary>
    /// True when values of the given type are also of baseType.
    /// </summary>
    public static bool IsAssignableFrom(Type baseType, TypeMetadata type)
    {
        return baseType.IsAssignableFrom(type.GetClrType());
    }

    /// <summary>
    /// The name as C# writes it, without namespace: "List&lt;String&gt;" for a generic type
    /// (TypeClassExtensions.GetDisplayName, which 005 builds).
    /// </summary>
    public static string GetCSharpName(Type type)
    {
        return type.GetDisplayName(false);
    }

    /// <summary>
    /// True when an item of the type can be created: a public class with a public parameterless
    /// constructor.
    /// </summary>
    public static bool IsCreatable(Type type)
    {
        return type.IsVisible && type.CanInstantiate();
    }

    /// <summary>
    /// Public types are known; the members of other types are those of their nearest public base.
    /// </summary>
    public static bool IsKnownType(Type type)
    {
        return type.IsVisible;
    }

    public static Type GetBaseType(Type type)
    {
        return type.BaseType;
    }
}
