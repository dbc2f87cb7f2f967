using System;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;
#pragma warning disable 1591

namespace FirstFloor.XamlSpy {
    /// <summary>
    /// Represents generic remote Tree-based object that can be visualized.
    /// </summary>
    public abstract class RemoteTreeObject<T, TTree>: RemoteObject, IRemoteObject, IRemoteTreeObject where T : IRemoteTreeObject where TTree : RemoteTree<T> {
        private TTree tree;
        /// <summary>
        /// IsLeaf, DescendantCount and Depth are all read from this object as captured at
        /// construction. Nothing here refreshes it, so they can fall behind the remote tree.
        /// </summary>
        private _TreeObject internalTreeObject;
        private SourceInfo sourceInfo;

        /// <summary>
        /// tree.App is read before the fields are set, so a null tree throws NullReferenceException
        /// in the base call rather than ArgumentNullException.
        /// </summary>
        internal RemoteTreeObject(TTree tree, _TreeObject o) : base(tree.App, o, null) {
            this.tree = tree;
            this.internalTreeObject = o;
            // The TryParse result is not checked. When the source text cannot be parsed,
            // SourceInfo holds whatever TryParse leaves in its out value.
            SourceInfo.TryParse(o.SourceInfo, out sourceInfo);
        }
        /// <summary>
        /// Gets the parent tree from which this object is resolved.
        /// </summary>
        public TTree Tree {
            get { return this.tree; }
        }

        /// <summary>
        /// Gets source info about this object.
        /// </summary>
        public SourceInfo SourceInfo {
            get { return this.sourceInfo; }
        }
        /// <summary>
        /// Gets a flag if this object has no childern.
        /// </summary>
        public bool IsLeaf {
            get { return this.internalTreeObject.IsLeaf; }
        }
        /// <summary>
        /// Gets number of this object's descendants.
        /// </summary>
        public int DescendantCount {
            get { return this.internalTreeObject.DescendantCount; }
        }
        /// <summary>
        /// Gets the depth of this object within the parent tree.
        /// </summary>
        public int Depth {
            get { return this.internalTreeObject.Depth; }
        }
        /// <summary>
        /// Returns child objects of type <typeparamref name="T"/> for requested <paramref name="page"/>, skipping <paramref name="pageSize"/> * (<paramref name="page"/> - 1) elements.
        /// </summary>
        public Task<ReadOnlyCollectionPage<T>> GetChildrenAsync(int page = 0, int pageSize = 100) {
            // Every query passes the key of this object's Id together with the owning tree, so
            // results are resolved relative to this node.
            return this.App.GetAppService<ObjectServiceProxy>().GetCollectionPage<T>(this.tree, this.internalTreeObject.Id.Key, page, pageSize);
        }
        /// <summary>
        /// Returns ancestor objects of type <typeparamref name="T"/> for requested <paramref name="page"/>, skipping <paramref name="pageSize"/> * (<paramref name="page"/> - 1) elements.
        /// </summary>
        public Task<ReadOnlyCollectionPage<T>> GetAncestorsAsync(int page = 0, int pageSize = 100) {
            return this.App.GetAppService<ObjectServiceProxy>().GetChildCollectionPage<T>(this.tree, this.internalTreeObject.Id.Key, page, pageSize);
        }
        /// <summary>
        /// Returns descendant objects of type <typeparamref name="T"/> for requested <paramref name="page"/>, skipping <paramref name="pageSize"/> * (<paramref name="page"/> - 1) elements.
        /// </summary>
        public Task<ReadOnlyCollectionPage<T>> GetDescendantsAsync(int page = 0, int pageSize = 100) {
            return this.App.GetAppService<ObjectServiceProxy>().GetRelatedCollectionPage<T>(this.tree, this.internalTreeObject.Id.Key, page, pageSize);
        }
       /// <summary>
        /// Searches for objects of type <typeparamref name="T"/> containing specified <paramref name="searchTerm"/> within this objects' sub-tree.
        /// </summary>
        public Task<ReadOnlyCollectionPage<T>> SearchAsync(string searchTerm, SearchSettings settings = null, int page = 0, int pageSize = 100) {
            // This check runs synchronously, so a null term throws at the call site instead of
            // producing a faulted task. An empty string is passed through to the search.
            if (searchTerm == null) { throw new ArgumentNullException("searchTerm"); }
            return this.App.GetAppService<ObjectServiceProxy>().SearchCollectionPage<T>(this.tree, searchTerm, this.internalTreeObject.Id.Key, settings, page, pageSize);
        }
        /// <summary>
        /// Evaluates XPath <paramref name="expression"/> on this object's subtree and returns object of type <typeparamref name="T"/> or throws an exception.
        /// </summary>
        public Task<T> XPathSelectObjectAsync(string expression) {
            // As with SearchAsync, a null expression throws at the call site. Every other
            // expression, valid or not, is sent on for evaluation.
            if (expression == null) { throw new ArgumentNullException("expression"); }
            return this.App.GetAppService<ObjectServiceProxy>().GetObject<T>(this.tree, expression, this.internalTreeObject.Id.Key);
        }
        /// <summary>
        /// Evaluates XPath <paramref name="expression"/> on this object's subtree and returns <paramref name="page"/> of objects of type <typeparamref name="T"/>, skipping <paramref name="pageSize"/> * (<paramref name="page"/> - 1) elements.
        /// </summary>
        public Task<ReadOnlyCollectionPage<T>> XPathSelectObjectsAsync(string expression, int page = 0, int pageSize = 100) {
            if (expression == null) { throw new ArgumentNullException("expression"); }
            return this.App.GetAppService<ObjectServiceProxy>().GetFilteredCollectionPage<T>(this.tree, expression, this.internalTreeObject.Id.Key, page, pageSize);
        }

        /// <summary>
        /// Gets XPath to this <see cref="IRemoteTreeObject"/>.
        /// </summary>
        public Task<string> GetXPathExpressionAsync() {
            return this.App.GetAppService<ObjectServiceProxy>().GetObjectValue<T>(this.tree, this.internalTreeObject.Id.Key);
        }
        /// <summary>
        /// Gets an xml fragment representing this remote object.
        /// </summary>
        public Task<string> GetXamlAsync() {
            return this.App.GetAppService<ObjectServiceProxy>().GetObjectValueChecked<T>(this.tree, this.internalTreeObject.Id.Key);
        }

        #region IRemoteTreeObject Members

        /// <summary>
        /// The explicit members read the same stored object as the public properties, so both views
        /// always agree.
        /// </summary>
        int IRemoteTreeObject.DescendantCount {
            get { return this.internalTreeObject.DescendantCount; }
        }
        int IRemoteTreeObject.Depth {
            get { return this.internalTreeObject.Depth; }
        }
        async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTreeObject.GetChildrenAsync(int page, int pageSize) {
            // Routing the cast through object turns it into a plain runtime check. It succeeds
            // only if the page object returned also implements
            // IReadOnlyCollectionPage<IRemoteTreeObject>; otherwise the awaited call fails with
            // InvalidCastException.
            return (IReadOnlyCollectionPage<IRemoteTreeObject>)(object)await this.GetChildrenAsync(page, pageSize);
        }
        async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTreeObject.GetAncestorsAsync(int page, int pageSize) {
            return (IReadOnlyCollectionPage<IRemoteTreeObject>)(object)await this.GetAncestorsAsync(page, pageSize);
        }
        async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTreeObject.GetDescendantsAsync(int page, int pageSize) {
            return (IReadOnlyCollectionPage<IRemoteTreeObject>)(object)await this.GetDescendantsAsync(page, pageSize);
        }
        async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTreeObject.SearchAsync(string searchTerm, SearchSettings settings, int page, int pageSize) {
            return (IReadOnlyCollectionPage<IRemoteTreeObject>)(object)await this.SearchAsync(searchTerm, settings, page, pageSize);
        }
        async Task<IRemoteTreeObject> IRemoteTreeObject.XPathSelectObjectAsync(string expression) {
            // No cast is needed here because T is constrained to IRemoteTreeObject, so the result
            // converts implicitly.
            return await this.XPathSelectObjectAsync(expression);
        }
        async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTreeObject.XPathSelectObjectsAsync(string expression, int page, int pageSize) {
            return (IReadOnlyCollectionPage<IRemoteTreeObject>)(object)await this.XPathSelectObjectsAsync(expression, page, pageSize);
        }
        /// <summary>
        /// These members return the same task as the public methods without awaiting, so no extra
        /// state machine is added.
        /// </summary>
        Task<string> IRemoteTreeObject.GetXPathExpressionAsync() {
            return this.GetXPathExpressionAsync();
        }
        Task<string> IRemoteTreeObject.GetXamlAsync() {
            return this.GetXamlAsync();
        }
        #endregion
    }
}
