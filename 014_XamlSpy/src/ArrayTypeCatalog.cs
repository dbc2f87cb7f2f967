/*
 * Lazily yields the public types of the containing assembly, each non-array one preceded by its
 * one-dimensional array type. It then yields a fixed set of array types for common built-in and
 * framework types, string and object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Enumerates array types for types exported by this assembly and for common value types
/// </summary>
internal sealed class ArrayTypeCatalog {

    public static IEnumerable<Type> GetArrayTypes() {
        var types = typeof(ArrayTypeCatalog).Assembly.GetExportedTypes().Where(x => x != typeof(byte) && x != typeof(char) && x != typeof(DateTime) && x != typeof(Decimal) && x != typeof(double)
            && x != typeof(Guid) && x != typeof(short) && x != typeof(int) && x != typeof(long) && x != typeof(sbyte)
            && x != typeof(float) && x != typeof(string) && x != typeof(TimeSpan) && x != typeof(ushort) && x != typeof(uint) && x != typeof(ulong));

        foreach (var item in types) {
            // A type that is already an array is yielded on its own. Any other type yields its
            // array type first, so an exported Foo gives Foo[] and then Foo.
            if (!item.IsArray) {
                yield return item.MakeArrayType();
            }

            yield return item;
        }

        // The fixed list comes after the assembly's types, so these array types always end the
        // sequence.
        yield return typeof(bool[]);
        yield return typeof(byte[]);
        yield return typeof(char[]);
        yield return typeof(DateTime[]);
        yield return typeof(Decimal[]);
        yield return typeof(double[]);
        yield return typeof(Guid[]);
        yield return typeof(short[]);
        yield return typeof(int[]);
        yield return typeof(long[]);
        yield return typeof(sbyte[]);
        yield return typeof(float[]);
        yield return typeof(string[]);
        yield return typeof(TimeSpan[]);
        yield return typeof(ushort[]);
        yield return typeof(uint[]);
        yield return typeof(ulong[]);
        yield return typeof(object[]);
    }
}
