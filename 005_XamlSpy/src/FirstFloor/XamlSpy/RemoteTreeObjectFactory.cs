/*
 * Turns tree objects received from the object service into objects of type T. Before anything is
 * built, each method asks the service proxy to load the type definitions for every type id
 * involved. Only after that does it run the creation delegate given to the constructor. Single
 * objects, single pages and arrays of pages are handled, and each page keeps its paging values and
 * parent key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    public class RemoteTreeObjectFactory<T> where T : IRemoteTreeObject
    {
        public async Task<T> CreateObjectAsync(_TreeObject o)
        {
            if (o == null)
            {
                return default(T);
            }
            // The await completes the type-definition load before the delegate builds the object.
            await _service.LoadTypeDefinitionsAsync(new int[] { o.TypeId });
            return _createObject(o);
        }

        public async Task<ReadOnlyCollectionPage<T>> CreateCollectionAsync(_TreeObjectCollectionPage page)
        {
            if (page == null)
            {
                return null;
            }
            if (page.Items == null)
            {
                throw new ArgumentNullException("Minor: ");
            }
            // All type ids on the page go to the service in one batched call.
            await _service.LoadTypeDefinitionsAsync(from o in page.Items select o.TypeId);
            return new ReadOnlyCollectionPage<T>(
                page.Items.Select(o => _createObject(o)), page.Page, page.PageSize, page.TotalCount, page.ParentKey);
        }

        public async Task<ReadOnlyCollectionPage<T>[]> CreateCollectionsAsync(_TreeObjectCollectionPage[] pages)
        {
            if (pages == null)
            {
                throw new ArgumentNullException("Minor: ");
            }
            // One load covers the type ids of every page, so the loop below makes no further
            // service calls.
            await _service.LoadTypeDefinitionsAsync(from page in pages from o in page.Items select o.TypeId);
            ReadOnlyCollectionPage<T>[] collections = new ReadOnlyCollectionPage<T>[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                _TreeObjectCollectionPage page = pages[i];
                IEnumerable<T> items = page.Items.Select(o => _createObject(o));
                collections[i] = new ReadOnlyCollectionPage<T>(items, page.Page, page.PageSize, page.TotalCount, page.ParentKey);
            }
            return collections;
        }

        internal RemoteTreeObjectFactory(RemoteTree<T> tree, Func<_TreeObject, T> f)
        {
            _tree = tree;
            // The proxy is taken from the tree, so this factory uses the tree's service.
            _service = tree.GetAppService<ObjectServiceProxy>();
            _createObject = f;
        }

        private RemoteTree<T> _tree;
        private Func<_TreeObject, T> _createObject;
        private ObjectServiceProxy _service;
    }
}
