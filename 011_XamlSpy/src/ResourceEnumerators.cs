/*
 * Splits a type's property probes by each probe's IsExternal result: one method yields the
 * external ones and skips types from this assembly, the other yields the rest, optionally through
 * GetAllProperties instead of GetProperties.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;

#endregion

internal static partial class ResourceEnumerators {
    public static IEnumerable<PropertyProbe> FindExternalProperties(Type type) {
        // Because both methods are iterators, this null check runs only when enumeration starts,
        // not at the call.
        if (type == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537321932));
        }

        // Types that are not inspectable, or that are defined in this assembly, yield an empty
        // sequence.
        if (!IsInspectable(type) || type.GetTypeInfo().Assembly == typeof(ResourceEnumerators).GetTypeInfo().Assembly) {
            yield break;
        }

        var chain = NodeChain.Create(type);

        foreach (var probe in chain.GetProperties()) {
            if (probe.IsExternal()) {
                yield return probe;
            }
        }
    }

    public static IEnumerable<PropertyProbe> FindInternalProperties(Type type, bool recursive) {
        if (type == null) {
            throw new ArgumentNullException(EncodedStringLookup.Get(-537321932));
        }

        if (!IsInspectable(type)) {
            yield break;
        }

        var chain = NodeChain.Create(type);
        var probes = recursive ? chain.GetAllProperties() : chain.GetProperties();

        foreach (var probe in probes) {
            if (!probe.IsExternal()) {
                yield return probe;
            }
        }
    }
}
