using System;
using System.Collections.Generic;

internal abstract partial class DistinctByBase : IDisposable {

    /// <summary>
    /// Returns the items whose key has not been seen before
    /// </summary>
    public static IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
        // The first item per key wins; later duplicates are dropped while order is kept.
        var keys = new HashSet<TKey>();
        foreach (var item in source) {
            // Add returns false for a key already seen.
            if (keys.Add(keySelector(item))) {
                yield return item;
            }
        }
    }
}
