/*
 * Remote trees whose objects all come from the app's object service. RemoteTree<T> forwards each
 * query for roots, children, descendants, search or XPath to ObjectServiceProxy, passing itself,
 * and gets pages of T back. Subclasses supply CreateObject, which the Factory holds to turn
 * _TreeObject values into T. The explicit IRemoteTree members await the typed calls and recast the
 * results, so callers that do not know T can still use any tree. SearchSettings holds the options
 * that a search passes along unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
	public abstract class RemoteTree<T> : AppService, IRemoteTree where T : IRemoteTreeObject {
		RemoteTreeObjectFactory<T> factory;
		
		/// <summary>
		/// Built on first read and then reused for every later read.
		/// </summary>
		public RemoteTreeObjectFactory<T> Factory {
			get {
				if (factory == null) {
					factory = new RemoteTreeObjectFactory<T>(this, CreateObject);
				}
				
				return factory;
			}
		}
		
		/// <summary>
		/// Not called from this class; it reaches the factory as a delegate that builds a T from a
		/// raw _TreeObject.
		/// </summary>
		protected abstract T CreateObject(_TreeObject o);
		
		/// <summary>
		/// Pages start at 0 and hold 100 items by default, so a bare call asks for the first 100
		/// roots; no key is passed.
		/// </summary>
		public Task<ReadOnlyCollectionPage<T>> GetRootObjectsAsync(int page = 0, int pageSize = 100) {
			
			return this.GetAppService<ObjectServiceProxy>()
				.GetCollectionPage<T>(this, (string)null, page, pageSize);
		}
		
		/// <summary>
		/// All keys share the same page and pageSize, and the result has one page per key.
		/// </summary>
		public Task<ReadOnlyCollectionPage<T>[]> GetMultipleChildrenAsync(string[] keys, int page = 0, int pageSize = 100) {
			
			return this.GetAppService<ObjectServiceProxy>()
				.GetCollectionPages<T>(this, keys, page, pageSize);
		}
		
		public Task<ReadOnlyCollectionPage<T>> GetDescendantsAsync(int page = 0, int pageSize = 100) {
			
			return this.GetAppService<ObjectServiceProxy>()
				.GetRelatedCollectionPage<T>(this, null, page, pageSize);
		}
		
		/// <summary>
		/// A null term throws before any remote call. Null settings are passed on as they are.
		/// </summary>
		public Task<ReadOnlyCollectionPage<T>> SearchAsync(string searchTerm, SearchSettings settings = null, int page = 0, int pageSize = 100) {
			
			if (searchTerm == null) {
				throw new ArgumentNullException("searchString");
			}
			
			return this.GetAppService<ObjectServiceProxy>()
				.SearchCollectionPage<T>(this, searchTerm, null, settings, page, pageSize);
		}
		
		/// <summary>
		/// Returns a single object for the expression, while XPathSelectObjectsAsync returns a page
		/// of matches.
		/// </summary>
		public Task<T> XPathSelectObjectAsync(string expression) {
			
			if (expression == null) {
				throw new ArgumentNullException("expression");
			}
			
			return this.GetAppService<ObjectServiceProxy>()
				.GetObject<T>(this, expression, null);
		}
		
		public Task<ReadOnlyCollectionPage<T>> XPathSelectObjectsAsync(string expression, int page = 0, int pageSize = 100) {
			
			if (expression == null) {
				throw new ArgumentNullException("expression");
			}
			
			return this.GetAppService<ObjectServiceProxy>()
				.GetFilteredCollectionPage<T>(this, expression, null, page, pageSize);
		}
		
		/// <summary>
		/// The awaited page is cast at run time and would throw InvalidCastException if
		/// ReadOnlyCollectionPage&lt;T&gt; did not implement
		/// IReadOnlyCollectionPage&lt;IRemoteTreeObject&gt;.
		/// </summary>
		async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTree.GetRootObjectsAsync(int page, int pageSize) {
			return (IReadOnlyCollectionPage<IRemoteTreeObject>)await GetRootObjectsAsync(page, pageSize);
		}
		
		async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTree.GetDescendantsAsync(int page, int pageSize) {
			return (IReadOnlyCollectionPage<IRemoteTreeObject>)await GetDescendantsAsync(page, pageSize);
		}
		
		async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTree.SearchAsync(string searchString, SearchSettings settings, int page, int pageSize) {
			return (IReadOnlyCollectionPage<IRemoteTreeObject>)await SearchAsync(searchString, settings, page, pageSize);
		}
		
		/// <summary>
		/// No cast is needed here, because the constraint on T lets it convert to IRemoteTreeObject
		/// implicitly.
		/// </summary>
		async Task<IRemoteTreeObject> IRemoteTree.XPathSelectObjectAsync(string expression) {
			return await XPathSelectObjectAsync(expression);
		}
		
		async Task<IReadOnlyCollectionPage<IRemoteTreeObject>> IRemoteTree.XPathSelectObjectsAsync(string expression, int page, int pageSize) {
			return (IReadOnlyCollectionPage<IRemoteTreeObject>)await XPathSelectObjectsAsync(expression, page, pageSize);
		}
	}
	
	public class SearchSettings {
		bool matchCase;
		bool matchWholeWord;
		bool useRegex;
		SearchTargets targets;

		/// <summary>
		/// Targets starts as All, and the three match flags start false.
		/// </summary>
		public SearchSettings() {
			Targets = SearchTargets.All;
		}
		
		public bool MatchCase {
			get { return matchCase; }
			set { matchCase = value; }
		}
		
		public bool MatchWholeWord {
			get { return matchWholeWord; }
			set { matchWholeWord = value; }
		}
		
		public bool UseRegex {
			get { return useRegex; }
			set { useRegex = value; }
		}
		
		public SearchTargets Targets {
			get { return targets; }
			set { targets = value; }
		}
	}
}
