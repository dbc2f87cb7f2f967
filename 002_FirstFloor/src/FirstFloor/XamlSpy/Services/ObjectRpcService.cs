/*
 * Exposes object-tree navigation, member editing and method invocation as RPC calls. Tree calls
 * take a scheme that picks a named ITreeService from ServiceProvider, and pass the other arguments
 * straight through to get serialized pages. Member calls resolve an _ObjectIdentifier to a live
 * object and act on it through its member service. They then return the refreshed member list, so
 * the caller sees the effect in one round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FirstFloor.XamlSpy.Services.Log;
using FirstFloor.XamlSpy.Services.Members;
using FirstFloor.XamlSpy.Services.Tree;

namespace FirstFloor.XamlSpy.Services
{
    class ObjectRpcService : NamedService, IRpcService
    {
        Log.Logger logger = LogManager.GetLogger("ObjectRpcService");

        /// <summary>
        /// Lists the registered names whose service type is an ITreeService. These are the valid
        /// scheme values for the tree calls below.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public string[] GetTreeSchemes()
        {
            return ServiceProvider.GetServiceNames<ITreeService>().ToArray();
        }

        /// <summary>
        /// An unknown scheme, or one that names a service that is not a tree service, throws from
        /// ServiceProvider.GetService.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _TreeObjectCollectionPage GetChildren(string scheme, string key, int page, int pageSize)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).GetSerializedChildren(key, page, pageSize);
        }

        /// <summary>
        /// Resolves the tree service once and returns one page per key, in key order, all with the
        /// same page and pageSize. An empty keys array gives an empty result.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _TreeObjectCollectionPage[] GetMultipleChildren(string scheme, string[] keys, int page, int pageSize)
        {
            if (keys == null)
                throw new ArgumentNullException("keys");

            var treeService = ServiceProvider.GetService<ITreeService>(scheme);
            var array = new _TreeObjectCollectionPage[keys.Length];

            for (int i = 0; i < keys.Length; i++)
            {
                array[i] = treeService.GetSerializedChildren(keys[i], page, pageSize);
            }

            return array;
        }

        [Obfuscation(Feature = "renaming")]
        public _TreeObjectCollectionPage GetDescendants(string scheme, string key, int page, int pageSize)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).GetSerializedDescendants(key, page, pageSize);
        }

        [Obfuscation(Feature = "renaming")]
        public _TreeObjectCollectionPage GetAncestors(string scheme, string key, int page, int pageSize)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).GetSerializedAncestors(key, page, pageSize);
        }

        [Obfuscation(Feature = "renaming")]
        public _TreeObjectCollectionPage Search(string scheme, string searchTerm, string key, int page, int pageSize, bool matchCase, bool matchWholeWord, bool useRegex, SearchTargets targets)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).SearchSerialized(
                searchTerm, key, page, pageSize, matchCase, matchWholeWord, useRegex, targets);
        }

        [Obfuscation(Feature = "renaming")]
        public _TreeObject XPathSelectObject(string scheme, string expression, string key)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).XPathSelectSerializedObject(expression, key);
        }

        [Obfuscation(Feature = "renaming")]
        public _TreeObjectCollectionPage XPathSelectObjects(string scheme, string expression, string key, int page, int pageSize)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).XPathSelectSerializedObjects(expression, key, page, pageSize);
        }

        [Obfuscation(Feature = "renaming")]
        public string GetXPathExpression(string scheme, string key)
        {
            return ServiceProvider.GetService<ITreeService>(scheme).GetXPathExpression(key);
        }

        /// <summary>
        /// One serialized definition per id, in the given order, so duplicate ids give duplicate
        /// entries.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _TypeDefinition[] GetTypeDefinitions(int[] typeIds)
        {
            if (typeIds == null)
                throw new ArgumentNullException("typeIds");

            logger.Trace("Retrieving {0} type definitions", typeIds.Length);
            return typeIds.Select(id => LocalTypeDefinition.GetTypeDefinition(id).Serialize()).ToArray();
        }

        /// <summary>
        /// Flattens the declared members of each requested type in type order and drops attached
        /// and hidden members. GetAttachedMemberDefinitions serves attached members separately.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _MemberDefinition[] GetDeclaredMemberDefinitions(int[] typeIds)
        {
            if (typeIds == null)
                throw new ArgumentNullException("typeIds");

            logger.Trace("Retrieving declared member definitions for {0} type definitions", typeIds.Length);
            return typeIds.Select(id => new { id, typeDef = LocalTypeDefinition.GetTypeDefinition(id) })
                .SelectMany(a => a.typeDef.DeclaredMemberDefinitions, (a, member) => new { a, member })
                .Where(a => !a.member.IsAttached && !a.member.IsHidden)
                .Select(a => a.member.Serialize()).ToArray();
        }

        [Obfuscation(Feature = "renaming")]
        public _MemberDefinition[] GetAttachedMemberDefinitions()
        {
            return ServiceProvider.GetService<ObjectMemberService>().GetAttachedMemberDefinitions().Select(p => p.Serialize()).ToArray();
        }

        /// <summary>
        /// Resolves with false and treats a null object as absent, answering null instead of
        /// throwing.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _Member[] GetMembers(_ObjectIdentifier id, bool includeAttached)
        {
            object obj = id.Resolve(false);

            return obj == null ? null : obj.GetMemberService().GetSerializedMembers(id, obj, includeAttached, false).ToArray();
        }

        /// <summary>
        /// Mutating calls resolve with true and use the object without a null check. They then
        /// serialize all members again, so the reply shows the state after the change.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _Member[] SetMemberValue(_ObjectIdentifier id, string name, string value, bool includeAttached)
        {
            object obj = id.Resolve(true);

            var service = obj.GetMemberService();
            service.SetSerializedValue(obj, name, value);

            return service.GetSerializedMembers(id, obj, includeAttached, false).ToArray();
        }

        [Obfuscation(Feature = "renaming")]
        public _Member[] ClearMemberValue(_ObjectIdentifier id, string name, bool includeAttached)
        {
            object obj = id.Resolve(true);
            var service = obj.GetMemberService();
            service.ClearValue(obj, name);

            return service.GetSerializedMembers(id, obj, includeAttached, false).ToArray();
        }

        [Obfuscation(Feature = "renaming")]
        public _Member[] RemoveMember(_ObjectIdentifier id, string name, bool includeAttached)
        {
            object obj = id.Resolve(true);

            var service = obj.GetMemberService();
            service.Remove(obj, name);

            return service.GetSerializedMembers(id, obj, includeAttached, false).ToArray();
        }

        /// <summary>
        /// Invokes a public instance method by name with the given arguments. A null result gives
        /// null. A result that ConverterService turns into a primitive is returned by value. Any
        /// other object comes back only as an _Object with no Id, holding its type id and name.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        public _Value InvokeMethod(_ObjectIdentifier id, string name, object[] args)
        {
            object obj = id.Resolve(true);

            object result = obj.GetType().GetPublicInstanceMethod(name, true).Invoke(obj, args);
            if (result != null)
            {
                _PrimitiveValue pv;
                if (ServiceProvider.GetService<ConverterService>().TryConvertToPrimitiveValue(result, out pv))
                {
                    return pv;
                }

                var o = result.GetTypeDefinition();
                return new _Object { Id = null, TypeId = o.Id, DisplayName = o.Name };
            }
            
            return null;
        }
    }
}
