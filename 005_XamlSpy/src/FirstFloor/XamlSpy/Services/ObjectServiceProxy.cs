/*
 * Forwards inspection requests to a remote endpoint through InvokeAsync and turns the raw results
 * into local tree pages, objects, values and member metadata. Each paging method checks index and
 * count, calls one named remote operation with the tree's name, and hands the raw page to that
 * tree's factory. Type and member metadata are cached in three dictionaries and filled lazily:
 * type definitions by id, member definitions per declaring type, and attached member definitions
 * by name. Member definitions are only loaded after the type definitions they refer to, and type
 * loading also pulls in uncached base types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Services {

    /// <summary>
    /// Provides inspector services for objects.
    /// </summary>
    public partial class ObjectServiceProxy : ServiceProxy {

        /// <summary>
        /// Cache of fetched type definitions by id. GetTypeDefinition throws for any id not yet
        /// added here, so LoadTypeDefinitionsAsync must run first.
        /// </summary>
        private Dictionary<int, TypeDefinition> typeDefinitions = new Dictionary<int, TypeDefinition>();
        /// <summary>
        /// Member definitions per declaring type id. A key being present means that type's members
        /// are loaded, even when its collection is empty.
        /// </summary>
        private Dictionary<int, MemberDefinitionCollection> extendedDefinitions = new Dictionary<int, MemberDefinitionCollection>();
        /// <summary>
        /// Stays null until LoadGlobalMemberDefinitionsAsync completes; null is the "not loaded
        /// yet" marker.
        /// </summary>
        private Dictionary<string, MemberDefinition> attachedDefinitions;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectServiceProxy"/> class.
        /// </summary>
        public ObjectServiceProxy() {
        }

        /// <summary>
        /// Index is zero-based, so 0 is valid, but count must be at least 1: index 0 with count 0
        /// throws for "count".
        /// </summary>
        private static void ValidatePagingParameters(int index, int count) {
            if (index < 0) {
                throw new ArgumentOutOfRangeException("index");
            }
            if (count < 1) {
                throw new ArgumentOutOfRangeException("count");
            }
        }

        internal Task<string[]> GetRemoteTypeNames() {
            return InvokeAsync<string[]>("GetTreeSchemes", new object[0]);
        }

        /// <summary>
        /// Same pattern as the other paging methods: check the arguments, invoke the remote
        /// operation with the tree name, then let the tree's factory build the typed page.
        /// </summary>
        internal async Task<ReadOnlyCollectionPage<T>> GetCollectionPage<T>(RemoteTree<T> tree, string prefix, int index, int count) where T : IRemoteTreeObject {
            ValidatePagingParameters(index, count);

            var page = await InvokeAsync<_TreeObjectCollectionPage>("GetChildren", new object[] { tree.Name, prefix, index, count });
            return await tree.Factory.CreateCollectionAsync(page);
        }
        /// <summary>
        /// Returns one page per expression, and every page uses the same index and count.
        /// </summary>
        internal async Task<ReadOnlyCollectionPage<T>[]> GetCollectionPages<T>(RemoteTree<T> tree, string[] expressions, int index, int count) where T : IRemoteTreeObject {
            ValidatePagingParameters(index, count);

            var page = await InvokeAsync<_TreeObjectCollectionPage[]>("GetMultipleChildren", new object[] { tree.Name, expressions, index, count });
            return await tree.Factory.CreateCollectionsAsync(page);
        }

        internal async Task<ReadOnlyCollectionPage<T>> GetRelatedCollectionPage<T>(RemoteTree<T> tree, string expression, int index, int count) where T : IRemoteTreeObject {
            ValidatePagingParameters(index, count);

            var page = await InvokeAsync<_TreeObjectCollectionPage>("GetDescendants", new object[] { tree.Name, expression, index, count });
            return await tree.Factory.CreateCollectionAsync(page);
        }

        /// <summary>
        /// A null settings object is replaced by a default one. The remote argument order differs
        /// from this method's: index and count follow the pattern, then the three flags, and
        /// Targets is sent last as an int.
        /// </summary>
        internal async Task<ReadOnlyCollectionPage<T>> SearchCollectionPage<T>(RemoteTree<T> tree, string prefix, string pattern, SearchSettings searchSettings, int index, int count) where T : IRemoteTreeObject {
            ValidatePagingParameters(index, count);
            if (searchSettings == null) {
                searchSettings = new SearchSettings();
            }

            var targets = (int)searchSettings.Targets;
            var matchCase = searchSettings.MatchCase;
            var matchWholeWord = searchSettings.MatchWholeWord;
            var useRegex = searchSettings.UseRegex;

            var page = await InvokeAsync<_TreeObjectCollectionPage>("Search", new object[] { tree.Name, prefix, pattern, index, count, matchCase, matchWholeWord, useRegex, targets });
            return await tree.Factory.CreateCollectionAsync(page);
        }
        internal async Task<ReadOnlyCollectionPage<T>> GetChildCollectionPage<T>(RemoteTree<T> tree, string prefix, int index, int count) where T : IRemoteTreeObject {
            ValidatePagingParameters(index, count);

            var page = await InvokeAsync<_TreeObjectCollectionPage>("GetAncestors", new object[] { tree.Name, prefix, index, count });
            return await tree.Factory.CreateCollectionAsync(page);
        }

        internal async Task<string> GetObjectValue<T>(RemoteTree<T> tree, string prefix) where T : IRemoteTreeObject {
            return await InvokeAsync<string>("GetXPathExpression", new object[] { tree.Name, prefix });
        }
        /// <summary>
        /// The client version requirement is checked before the remote call is sent.
        /// </summary>
        internal async Task<string> GetObjectValueChecked<T>(RemoteTree<T> tree, string prefix) where T : IRemoteTreeObject {
            RequiresXamlSpyClient(new Version(3, 0, 1));

            return await InvokeAsync<string>("InspectVisualObjectType", new object[] { tree.Name, prefix });
        }
        internal async Task<ReadOnlyCollectionPage<T>> GetFilteredCollectionPage<T>(RemoteTree<T> tree, string prefix, string member, int index, int count) where T : IRemoteTreeObject {
            ValidatePagingParameters(index, count);

            var page = await InvokeAsync<_TreeObjectCollectionPage>("XPathSelectObjects", new object[] { tree.Name, prefix, member, index, count });
            return await tree.Factory.CreateCollectionAsync(page);
        }

        /// <summary>
        /// Fetches a single object rather than a page, so no paging check is done.
        /// </summary>
        internal async Task<T> GetObject<T>(RemoteTree<T> tree, string prefix, string objectToHighlight) where T : IRemoteTreeObject {
            var obj = await InvokeAsync<_TreeObject>("XPathSelectObject", new object[] { tree.Name, prefix, objectToHighlight });
            return await tree.Factory.CreateObjectAsync(obj);
        }

        /// <summary>
        /// Builds a new collection from the cached attached definitions on each call.
        /// </summary>
        internal async Task<MemberDefinitionCollection> GetAllMembers() {
            await LoadGlobalMemberDefinitionsAsync();

            return new MemberDefinitionCollection(attachedDefinitions.Values.ToList<MemberDefinition>());
        }

        /// <summary>
        /// Throws InvalidOperationException with a message built from the id when the type was
        /// never loaded into the cache.
        /// </summary>
        internal TypeDefinition GetTypeDefinition(int id) {
            TypeDefinition definition;
            if (!typeDefinitions.TryGetValue(id, out definition)) {
                throw new InvalidOperationException(TextFormatter.Format(ErrorMessages.os(), new object[] { id }));
            }
            return definition;
        }

        /// <summary>
        /// Returns the cached collection itself, not a copy; after LoadTypeMembersAsync the key is
        /// sure to exist.
        /// </summary>
        internal async Task<MemberDefinitionCollection> GetTypeMembers(TypeDefinition type) {
            await LoadTypeMembersAsync(type.Id);

            return extendedDefinitions[type.Id];
        }

        /// <summary>
        /// Flattens the members declared on the type and on each of its base types. This works
        /// because LoadTypeMembersAsync gives every type in that chain an entry, even an empty one.
        /// </summary>
        internal async Task<MemberDefinitionCollection> GetInheritedMembers(TypeDefinition type) {
            await LoadTypeMembersAsync(type.Id);

            return new MemberDefinitionCollection(type.GetBaseTypeDefinitionsAndSelf()
                .Select(t => t.Id)
                .Select(GetExtendedPair)
                .SelectMany(p => p.Second(), (p, m) => m)
                .ToList());
        }

        /// <summary>
        /// Hands out the cached dictionary itself, so changes made by a caller change the cache.
        /// </summary>
        internal async Task<Dictionary<string, MemberDefinition>> GetMembersByName() {
            await LoadGlobalMemberDefinitionsAsync();

            return attachedDefinitions;
        }

        /// <summary>
        /// If the remote list repeats a member name, the later entry wins. The field is assigned
        /// only after all awaits succeed, so a failed load leaves it null and the next call
        /// retries.
        /// </summary>
        private async Task LoadGlobalMemberDefinitionsAsync() {
            if (attachedDefinitions == null) {
                var definitions = await InvokeAsync<_MemberDefinition[]>("GetAttachedMemberDefinitions", new object[] { });
                await LoadMemberDefinitionsAsync(definitions);

                var dict = new Dictionary<string, MemberDefinition>();
                foreach (var entry in definitions) {
                    dict[entry.MemberName] = new RemoteObjectMemberDefinition(App, entry);
                }

                this.attachedDefinitions = dict;
            }
        }

        /// <summary>
        /// Sends the owner's serialized id and the attached-property flag; the returned member set
        /// goes into the dictionary through AddMembersAsync.
        /// </summary>
        internal async Task LoadMembers(RemoteObjectMemberDictionary members) {
            var result = await InvokeAsync<_Member[]>(ResourceStrings.aci(-775504685), new object[] { members.Owner.Id.Serialize(), members.IncludeAttachedProperties });
            await AddMembersAsync(members, result);
        }

        /// <summary>
        /// Like LoadMembers, but also sends the name and new value; the member set returned by the
        /// remote side is written back into the dictionary.
        /// </summary>
        internal async Task SetMemberValue(RemoteObjectMemberDictionary members, string name, string value) {
            var result = await InvokeAsync<_Member[]>(ResourceStrings.aci(-775504672), new object[] { members.Owner.Id.Serialize(), name, value, members.IncludeAttachedProperties });
            await AddMembersAsync(members, result);
        }

        internal async Task ClearMemberValue(RemoteObjectMemberDictionary members, string name) {
            var result = await InvokeAsync<_Member[]>(ResourceStrings.aci(-775506954), new object[] { members.Owner.Id.Serialize(), name, members.IncludeAttachedProperties });
            await AddMembersAsync(members, result);
        }

        internal async Task RemoveMember(RemoteObjectMemberDictionary members, string name) {
            var result = await InvokeAsync<_Member[]>(ResourceStrings.aci(-775504704), new object[] { members.Owner.Id.Serialize(), name, members.IncludeAttachedProperties });
            await AddMembersAsync(members, result);
        }

        /// <summary>
        /// A null remote result gives null; otherwise the value is built with no owning member
        /// dictionary.
        /// </summary>
        internal async Task<Value> InvokeMember(RemoteObject obj, string memberName, object[] parameters) {
            var result = await InvokeAsync<_Value>(ResourceStrings.aci(-775504819), new object[] { obj.Id.Serialize(), memberName, parameters });
            if (result != null) {
                return CreateValue(result, null);
            }
            return null;
        }

        /// <summary>
        /// Null values do nothing. Members are built first, but the dictionary receives them only
        /// after the type definitions for their member types are loaded.
        /// </summary>
        private async Task AddMembersAsync(RemoteObjectMemberDictionary members, IEnumerable<_Member> values) {
            if (values != null) {
                var result = values.Select(v => CreateMember(v, members)).ToArray();
                await LoadTypeDefinitionsAsync(values.Where(HasMemberType).Select(GetMemberType));
                await members.SetRangeAsync(result);
            }
        }

        /// <summary>
        /// Maps each raw value kind to a local wrapper; any other _Value subtype throws
        /// NotSupportedException.
        /// </summary>
        private Value CreateValue(_Value value, RemoteObjectMemberDictionary members) {
            if (value == null) {
                return null;
            }
            var primitive = value as _PrimitiveValue;
            if (primitive != null) {
                return new PrimitiveValue(App, primitive);
            }
            var exception = value as _Exception;
            if (exception != null) {
                return new ErrorValue(exception);
            }
            var obj = value as _Object;
            if (obj != null) {
                return new RemoteObject(App, obj, members);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only types in the chain that have no entry yet are requested. For example, with type C,
        /// base B and A already loaded, ids is {C, B}.
        /// </summary>
        private async Task LoadTypeMembersAsync(int id) {
            if (!extendedDefinitions.ContainsKey(id)) {
                var type = GetTypeDefinition(id);
                var ids = type.GetBaseTypeDefinitionsAndSelf().Where(this.ExceptTypeDefined).Select(t => t.Id).ToArray();

                var definitions = await InvokeAsync<_MemberDefinition[]>(ResourceStrings.aci(-775504873), new object[] { ids });
                await LoadMemberDefinitionsAsync(definitions);

                // Every requested id first gets an empty collection, so a type that declares no
                // members still counts as loaded.
                foreach (var typeId in ids) {
                    extendedDefinitions[typeId] = MemberDefinitionCollection.Empty();
                }
                // Each declaring type found in the result then has its empty entry replaced with
                // its own members.
                foreach (var group in definitions.GroupBy(v => v.DeclaringTypeId)) {
                    extendedDefinitions[group.Key] = new MemberDefinitionCollection(group.Select(CreateRemoteObjectMemberDefinition).ToArray());
                }
            }
        }

        /// <summary>
        /// Duplicates and already cached ids are dropped; when none remain, nothing is sent and the
        /// recursion stops.
        /// </summary>
        internal async Task LoadTypeDefinitionsAsync(IEnumerable<int> ids) {
            var def = ids.Distinct().Where(this.ExceptTypeDefined).ToArray();
            if (def.Length > 0) {
                var typeDefinitions = await InvokeAsync<_TypeDefinition[]>("GetTypeDefinitions", new object[] { def });
                foreach (var entry in typeDefinitions) {
                    this.typeDefinitions[entry.Id] = new TypeDefinition(App, entry);
                }

                // Recursing with the fetched ids and their base ids loads the base types; the
                // fetched ids are now cached and get filtered out. For example, asking for 5 whose
                // base is 3 leads to a request for 3, and ends there if 3's base is already
                // cached.
                await LoadTypeDefinitionsAsync(typeDefinitions.SelectMany(v => v.GetBaseTypeIdsAndSelf(), (v, id) => id).Distinct());
            }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException if the type's members were never loaded.
        /// </summary>
        private Pair<int, MemberDefinitionCollection> GetExtendedPair(int key) {
            return new Pair<int, MemberDefinitionCollection>(key, extendedDefinitions[key]);
        }
        /// <summary>
        /// This overload asks whether a type's members are loaded; the int overload below asks
        /// whether a type definition is cached.
        /// </summary>
        private bool ExceptTypeDefined(TypeDefinition definition) {
            return !extendedDefinitions.ContainsKey(definition.Id);
        }
        private RemoteObjectMemberDefinition CreateRemoteObjectMemberDefinition(_MemberDefinition definition) {
            return new RemoteObjectMemberDefinition(App, definition);
        }
        private bool ExceptTypeDefined(int id) {
            return !typeDefinitions.ContainsKey(id);
        }
        /// <summary>
        /// Union removes duplicate ids before the declaring and member types are loaded, so later
        /// GetTypeDefinition calls for those ids can find them in the cache.
        /// </summary>
        private async Task LoadMemberDefinitionsAsync(IEnumerable<_MemberDefinition> definitions) {
            var ids = definitions.Select(v => v.DeclaringTypeId).Union(
                  definitions.Select(v => v.MemberTypeId));
            await LoadTypeDefinitionsAsync(ids);
        }

    }

}
