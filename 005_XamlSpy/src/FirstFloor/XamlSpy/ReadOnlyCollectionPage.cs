using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// One page of a remote collection: its items, and where the page lies in the whole.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public class ReadOnlyCollectionPage<T> : IReadOnlyCollectionPage<T>
    {
        private T[] items;

        internal ReadOnlyCollectionPage(IEnumerable<T> items, int page, int pageSize, int totalCount, string parentKey)
        {
            this.items = items.ToArray();
            this.Page = page;
            this.PageSize = pageSize;
            this.TotalCount = totalCount;
            this.ParentKey = parentKey;
        }

        public int Page { get; private set; }

        public int PageSize { get; private set; }

        public int TotalCount { get; private set; }

        /// <summary>
        /// Gets the key of the object whose items these are; null for a tree's roots.
        /// </summary>
        public string ParentKey { get; private set; }

        public int Count
        {
            get { return this.items.Length; }
        }

        public T this[int index]
        {
            get { return this.items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)this.items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
