using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy
{
    internal static class EnumerableHelper
    {
        public static IEnumerable<T> GetEnumerable<T>(params T[] o)
        {
            // An explicit null array yields one default(T) element rather than an empty sequence;
            // a call with no arguments passes an empty array.
            return o ?? new T[1];
        }

        /// <summary>
        /// Searches for an element that matches the conditions defined by the specified predicate
        /// and returns the zero-based index of the first occurrence within the entire sequence.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns>The zero-based index of the first occurrence of an element that matches the conditions
        /// defined by predicate, if found; otherwise, -1.</returns>
        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null)
                throw new ArgumentNullException("items");
            if (predicate == null)
                throw new ArgumentNullException("predicate");
            int index = 0;
            // Stops at the first match, so later items are never enumerated or tested.
            foreach (var item in items)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1; // not found
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index of the first occurrence
        /// within the entire <see cref="IEnumerable{T}"/>.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> items, T item)
        {
            // Uses the default equality comparer, so null matches null and IEquatable<T>
            // implementations apply.
            return FindIndex(items, i => EqualityComparer<T>.Default.Equals(item, i));
        }
    }
}
