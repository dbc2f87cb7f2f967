using System;
using System.Collections.Generic;

internal static partial class TypeMemberCollector {

    /// <summary>
    /// Gets the attached members of a type that is defined outside this assembly
    /// </summary>
    public static IEnumerable<MemberInfoEntry> GetAssemblyMembers(Type type) {
        // Thrown only when enumeration starts, since the method is an iterator.
        if (type == null) {
            throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878153331));
        }

        // Unknown types yield nothing here, unlike the hierarchy lookup which walks to a base
        // type.
        if (!IsKnownType(type)) {
            yield break;
        }

        // Types of this assembly are excluded, so only outside types report attached members.
        if (type.Assembly == typeof(TypeMemberCollector).Assembly) {
            yield break;
        }

        var metadata = TypeMetadata.FromType(type);
        foreach (var member in metadata.GetMembers()) {
            if (member.IsAttached()) {
                yield return member;
            }
        }
    }

    /// <summary>
    /// Gets the members of the nearest known type in the hierarchy, leaving out attached members
    /// </summary>
    public static IEnumerable<MemberInfoEntry> GetHierarchyMembers(Type type, bool propertiesOnly) {
        // As an iterator, this check runs on first MoveNext, not at the call.
        if (type == null) {
            throw new ArgumentNullException(ResourceStringDecoder.GetString(-1878153331));
        }

        // Walks up until a known type is found; this assumes some ancestor is known, otherwise
        // GetBaseType decides what happens at the root.
        while (!IsKnownType(type)) {
            type = GetBaseType(type);
        }

        var metadata = TypeMetadata.FromType(type);
        // With propertiesOnly only properties are listed; attached members are removed in either
        // case.
        var members = propertiesOnly ? metadata.GetProperties() : metadata.GetMembers();
        foreach (var member in members) {
            if (!member.IsAttached()) {
                yield return member;
            }
        }
    }
}
