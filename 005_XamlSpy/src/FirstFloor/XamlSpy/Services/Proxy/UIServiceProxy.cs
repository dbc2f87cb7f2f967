/*
 * Acts as the client-side proxy for a remote UI service. Most public methods pass a method name
 * and arguments to InvokeAsync on the base ServiceProxy and return its task. Type and property
 * metadata is fetched lazily and cached in concurrent dictionaries keyed by type id.
 * GetPropertiesAsync fetches a type's base chain, records each type's base, loads any missing type
 * definitions, then loads property definitions and groups them by owning type. GetPreperty turns
 * this wire-level property info into PropertyDefinition objects with a converter, editor, category
 * and description, so every caller first loads both the owner and the property type definitions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using FirstFloor.XamlSpy.ComponentModel;

namespace FirstFloor.XamlSpy.Services.Proxy {
    using Client = FirstFloor.XamlSpy.Client;

    public class UIServiceProxy : ServiceProxy {

        /// <summary>
        /// Maps a type id to its direct base type id. Only GetPropertiesDefinitionsAsync fills it,
        /// so GetTypeHierarchy and InheritsFromAsync see base chains only for types whose
        /// properties were requested. A type with no entry is treated as the end of its chain.
        /// </summary>
        private readonly ConcurrentDictionary<int, int> typeIdToBaseTypeIdMap = new ConcurrentDictionary<int, int>();
        private readonly ConcurrentDictionary<int, TypeDefinitionInfo> typeDefinitions = new ConcurrentDictionary<int, TypeDefinitionInfo>();
        /// <summary>
        /// Keyed by owning type id; each array holds only the properties that type declares itself.
        /// Having a key counts as loaded, even when its array is empty.
        /// </summary>
        private readonly ConcurrentDictionary<int, PropertyDefinition[]> propertyDefinitions = new ConcurrentDictionary<int, PropertyDefinition[]>();
        private readonly ConcurrentDictionary<string, DevelopmentDescriptions> assemblyDevelopmentDescriptions = new ConcurrentDictionary<string, DevelopmentDescriptions>();
        /// <summary>
        /// Seeded in the constructor, then extended by GetStandardValuesConverter with a
        /// StandardValuesConverter for each type that carries standard values.
        /// </summary>
        private readonly ConcurrentDictionary<string, TypeConverter> typeFullNameToConverterMap = new ConcurrentDictionary<string, TypeConverter>();
        /// <summary>
        /// A plain Dictionary. It is written only in the constructor and afterwards only read by
        /// GetEditor.
        /// </summary>
        private readonly Dictionary<string, UITypeEditor> typeFullNameToEditorMap = new Dictionary<string, UITypeEditor>();
        /// <summary>
        /// Stays null until the first GetAttachedPropertiesAsync call completes, and then holds the
        /// cached result.
        /// </summary>
        private PropertyDefinition[] attachedPropertyDefinitions;

        public UIServiceProxy(Client client) : base(client, ServiceNames.UIService) {
            // The first keys are the Invariant converter types' own full names; Matrix and
            // Matrix3D are keyed by their WPF type names.
            this.typeFullNameToConverterMap[typeof(InvariantCornerRadiusConverter).FullName] = new InvariantCornerRadiusConverter();
            this.typeFullNameToConverterMap[typeof(InvariantPointConverter).FullName] = new InvariantPointConverter();
            this.typeFullNameToConverterMap[typeof(InvariantRectConverter).FullName] = new InvariantRectConverter();
            this.typeFullNameToConverterMap[typeof(InvariantSizeConverter).FullName] = new InvariantSizeConverter();
            this.typeFullNameToConverterMap[typeof(InvariantThicknessConverter).FullName] = new InvariantThicknessConverter();
            this.typeFullNameToConverterMap[typeof(InvariantColorConverter).FullName] = new InvariantColorConverter();
            this.typeFullNameToConverterMap[typeof(Matrix).FullName] = new InvariantMatrixConverter();
            this.typeFullNameToConverterMap[typeof(Matrix3D).FullName] = new InvariantMatrix3DConverter();
            this.typeFullNameToEditorMap[typeof(InvariantColorConverter).FullName] = new ColorEditor();
            // WinRt matches on either Platform or SubPlatform, while Android and iOS match only on
            // Platform. The else-if chain means at most one platform block adds names.
            if (client.Platform == Platform.WinRt || client.SubPlatform == Platform.WinRt) {
                this.typeFullNameToConverterMap["Windows.Foundation.Point"] = new InvariantPointConverter();
                this.typeFullNameToConverterMap["Windows.Foundation.Size"] = new InvariantSizeConverter();
                this.typeFullNameToConverterMap["Windows.UI.Color"] = new InvariantColorConverter();
                this.typeFullNameToConverterMap["Windows.UI.CornerRadius"] = new InvariantCornerRadiusConverter();
                this.typeFullNameToConverterMap["Windows.UI.Thickness"] = new InvariantThicknessConverter();
                this.typeFullNameToConverterMap["Windows.UI.Matrix"] = new InvariantMatrixConverter();
                this.typeFullNameToConverterMap["Windows.UI.Matrix3D"] = new InvariantMatrix3DConverter();
                this.typeFullNameToEditorMap["Windows.UI.Color"] = new ColorEditor();
            } else if (client.Platform == Platform.Android) {
                this.typeFullNameToConverterMap["Android.Graphics.Color"] = new InvariantColorConverter();
                this.typeFullNameToConverterMap["Android.Graphics.Point"] = new InvariantPointConverter();
                this.typeFullNameToConverterMap["Android.Graphics.Rect"] = new InvariantRectConverter();
                this.typeFullNameToEditorMap["Android.Graphics.Color"] = new ColorEditor();
            } else if (client.Platform == Platform.IOS) {
                this.typeFullNameToConverterMap["UIKit.UIColor"] = new InvariantPointConverter();
                this.typeFullNameToConverterMap["CoreGraphics.CGPoint"] = new InvariantPointConverter();
                this.typeFullNameToConverterMap["CoreGraphics.CGRect"] = new InvariantRectConverter();
                this.typeFullNameToConverterMap["UIKit.UIRectEdge"] = new InvariantRectConverter();
                this.typeFullNameToConverterMap["CoreGraphics.CGSize"] = new InvariantSizeConverter();
                this.typeFullNameToConverterMap["UIKit.UIOffset"] = new InvariantSizeConverter();
                this.typeFullNameToConverterMap["CoreGraphics.CGColor"] = new InvariantColorConverter();
                this.typeFullNameToEditorMap["CoreGraphics.CGColor"] = new ColorEditor();
            }
            // These WPF type names are registered whatever the platform, after the
            // platform-specific block.
            this.typeFullNameToConverterMap["System.Windows.Thickness"] = new InvariantThicknessConverter();
            this.typeFullNameToConverterMap["System.Windows.Media.Color"] = new InvariantColorConverter();
            this.typeFullNameToConverterMap["System.Windows.Point"] = new InvariantPointConverter();
            this.typeFullNameToConverterMap["System.Windows.Rect"] = new InvariantRectConverter();
            this.typeFullNameToEditorMap["System.Windows.Media.Color"] = new ColorEditor();
        }

        public event EventHandler<PropertyValueUpdatedEventArgs> PropertyValueUpdated;
        /// <summary>
        /// Invokes the handlers synchronously with this proxy as sender; it does nothing when no
        /// handler is subscribed.
        /// </summary>
        void RiasePropertyValueUpdated(ObjectIdentifier id, string propertyName, string newValue) {
            if (this.PropertyValueUpdated != null) {
                this.PropertyValueUpdated(this, new PropertyValueUpdatedEventArgs(id, propertyName, newValue));
            }
        }
        public Task SetSelectionSettingsAsync(SelectionSettings settings) {
            return InvokeAsync<object>(MethodNames.SetSelectionSettings, settings);
        }
        public Task<ObjectInfo[]> GetRootObjectsAsync() {
            return InvokeAsync<ObjectInfo[]>(MethodNames.GetRootObjects);
        }
        public Task<ObjectInfo[]> GetChildrenAsync(ObjectInfo objectInfo) {
            if (objectInfo == null) {
                throw new ArgumentNullException("objectInfo");
            }
            // Only the DependencyId of the object's identifier is sent to the service.
            return InvokeAsync<ObjectInfo[]>(MethodNames.GetChildren, objectInfo.Id.DependencyId);
        }
        public Task<ObjectInfoCollection[]> GetChildrenCollectionsAsync(Guid[] ids, bool includeRootObjects) {
            if (ids == null) {
                throw new ArgumentNullException("ids");
            }
            return InvokeAsync<ObjectInfoCollection[]>(MethodNames.GetChildrenCollections, ids, includeRootObjects);
        }
        public Task<string> GetXamlAsync(Guid id, int maxFrameworkElementCount) {
            return InvokeAsync<string>(MethodNames.GetXaml, id, maxFrameworkElementCount);
        }
        public Task SelectElementAsync(ObjectInfo objectInfo, bool raiseSelected) {
            // A null objectInfo becomes Guid.Empty, which is passed on as the id.
            return SelectElementAsync(objectInfo == null ? Guid.Empty : objectInfo.Id.DependencyId, raiseSelected);
        }
        public Task SelectElementAsync(Guid id, bool raiseSelected) {
            return InvokeAsync<object>(MethodNames.SelectElement, id, raiseSelected);
        }
        public Task SyncSelectedElementAsync() {
            return InvokeAsync<object>(MethodNames.SyncSelectedElement);
        }
        /// <summary>
        /// The batch loader sends no request when the id is already cached. Null is returned if the
        /// service sent back no definition for this id.
        /// </summary>
        public async Task<TypeDefinitionInfo> GetTypeDefinitionAsync(int typeId) {
            await GetTypeDefinitionsAsync(new[] { typeId });
            TypeDefinitionInfo typeDefinition;
            return this.typeDefinitions.TryGetValue(typeId, out typeDefinition) ? typeDefinition : null;
        }
        public async Task<PropertyDefinition[]> GetAttachedPropertiesAsync() {
            if (this.attachedPropertyDefinitions == null) {
                // Fetched once and then cached for the life of the proxy.
                PropertyDefinitionInfo[] propertyDefinitionInfos = await InvokeAsync<PropertyDefinitionInfo[]>(MethodNames.GetAttachedPropertyDefinitions);
                // Both property types and owner types must be cached before GetPreperty runs,
                // because it throws InvalidOperationException when either lookup misses.
                await GetTypeDefinitionsAsync(propertyDefinitionInfos.Select(info => info.PropertyTypeId).Union(propertyDefinitionInfos.Select(info => info.OwnerTypeId)).Distinct());
                this.attachedPropertyDefinitions = propertyDefinitionInfos.Select(GetPreperty).ToArray();
            }
            // Under a restricted license the caller gets a new empty array, while the full list
            // stays cached.
            return LicenseStatus.GetCurrent().IsRestricted() ? new PropertyDefinition[0] : this.attachedPropertyDefinitions;
        }
        public async Task<PropertyDefinition[]> GetPropertiesAsync(int typeId) {
            // First makes sure the type and each of its bases have property entries, then flattens
            // them from the root-most base down.
            await GetPropertiesDefinitionsAsync(typeId);
            return GetProperties(typeId).ToArray();
        }
        public Task<PropertyValue[]> GetPropertyValuesAsync(Guid dependencyId, bool includeAttached) {
            // Wraps the Guid in an ObjectIdentifier with only DependencyId set.
            return GetPropertyValuesAsync(new ObjectIdentifier {DependencyId = dependencyId}, includeAttached);
        }
        public Task<PropertyValue[]> GetPropertyValuesAsync(ObjectIdentifier objectId, bool includeAttached) {
            if (objectId == null) {
                throw new ArgumentNullException("objectId");
            }
            return InvokeAsync<PropertyValue[]>(MethodNames.GetPropertyValues, objectId, includeAttached);
        }
        public Task<PropertyValueSource[]> GetPropertyValueSourcesAsync(Guid dependencyId, string propertyName) {
            return InvokeAsync<PropertyValueSource[]>(MethodNames.GetPropertyValueSources, new ObjectIdentifier { DependencyId = dependencyId }, propertyName);
        }
        public async Task<PropertyValue[]> SetPropertyValueAsync(ObjectInfo objectInfo, string propertyName, string value, bool includeAttached) {
            if (objectInfo == null) {
                throw new ArgumentNullException("objectInfo");
            }
            if (propertyName == null) {
                throw new ArgumentNullException("propertyName");
            }
            // The event fires only after the remote call completes, so a failed call raises
            // nothing. It carries the requested value string, not the returned values. The clear
            // and remove methods below raise no event.
            var result = await InvokeAsync<PropertyValue[]>(MethodNames.SetPropertyValue, objectInfo.Id, propertyName, value, includeAttached);
            RiasePropertyValueUpdated(objectInfo.Id, propertyName, value);
            return result;
        }
        public Task<PropertyValue[]> ClearPropertyValueAsync(ObjectInfo objectInfo, string propertyName, bool includeAttached) {
            if (objectInfo == null) {
                throw new ArgumentNullException("objectInfo");
            }
            if (propertyName == null) {
                throw new ArgumentNullException("propertyName");
            }
            return InvokeAsync<PropertyValue[]>(MethodNames.ClearPropertyValue, objectInfo.Id, propertyName, includeAttached);
        }
        public Task<PropertyValue[]> RemoveMemberAsync(ObjectInfo objectInfo, string memberName, bool includeAttached) {
            if (objectInfo == null) {
                throw new ArgumentNullException("objectInfo");
            }
            if (memberName == null) {
                throw new ArgumentNullException("memberName");
            }
            return InvokeAsync<PropertyValue[]>(MethodNames.RemoveMember, objectInfo.Id, memberName, includeAttached);
        }
        public async Task<bool> IsUIElementAsync(TypeDefinitionInfo typeDefinition) {
            // Short-circuits, so Drawable is checked only when UIElement is not found. Without a
            // recorded base chain, only the type's own name is compared.
            return await InheritsFromAsync(typeDefinition, TypeNames.UIElement) ||
                   await InheritsFromAsync(typeDefinition, TypeNames.Drawable);
        }
        public Task<ObjectInfo[]> SearchAsync(SearchQuery query) {
            return InvokeAsync<ObjectInfo[]>(MethodNames.Search, query);
        }

        private async Task GetPropertiesDefinitionsAsync(int typeId) {
            // Also returns early for types that have only the empty placeholder written by
            // GetPropertyDefinitionInfosAsync.
            if (propertyDefinitions.ContainsKey(typeId)) {
                return;
            }

            BaseTypeDefinitionInfo baseTypeDefinitionInfo = await InvokeAsync<BaseTypeDefinitionInfo>(MethodNames.GetTypeDefinition, typeId);
            // Each element is paired with the next one as its base, so the array runs from the
            // type toward its root. For example, [10, 7, 3] records 10→7 and 7→3 and leaves 3
            // unmapped.
            int[] typeIds = baseTypeDefinitionInfo.BaseAndSelf().ToArray();
            for (int i = 0; i < typeIds.Length - 1; i++) {
                this.typeIdToBaseTypeIdMap[typeIds[i]] = typeIds[i + 1];
            }
            await GetTypeDefinitionsAsync(typeIds);

            // Requests definitions only for types without an entry yet. Null means every type was
            // already cached, so the grouping step is skipped.
            PropertyDefinitionInfo[] propertyDefinitionInfos = await GetPropertyDefinitionInfosAsync(typeIds);
            if (propertyDefinitionInfos != null) {
                // Property type definitions must be cached here because GetPreperty looks them up
                // by PropertyTypeId.
                await GetTypeDefinitionsAsync(propertyDefinitionInfos.Select(info => info.PropertyTypeId).Distinct());
                // Each owner's array replaces its placeholder. A requested type that owns no
                // returned property keeps its empty array.
                foreach (int ownerTypeId in propertyDefinitionInfos.Select(info => info.OwnerTypeId).Distinct()) {
                    this.propertyDefinitions[ownerTypeId] = propertyDefinitionInfos.Where(info => info.OwnerTypeId == ownerTypeId).Select(GetPreperty).ToArray();
                }
            }
        }

        async Task GetTypeDefinitionsAsync(IEnumerable<int> typeIds) {
            // Drops cached ids and duplicates. For example, [4, 4, 9] with 9 already cached sends
            // only [4].
            var ids = typeIds.Where(HasNoType).Distinct().ToArray();
            if (ids.Length == 0) {
                return;
            }
            TypeDefinitionInfo[] typeDefinitions = await InvokeAsync<TypeDefinitionInfo[]>(MethodNames.GetTypeDefinitions, ids);
            // Entries are stored under the TypeId the service returned. Ids the service leaves out
            // stay uncached and are requested again on the next call.
            foreach (TypeDefinitionInfo typeDefinition in typeDefinitions) {
                this.typeDefinitions[typeDefinition.TypeId] = typeDefinition;
            }
        }
        async Task<PropertyDefinitionInfo[]> GetPropertyDefinitionInfosAsync(IEnumerable<int> typeIds) {
            var ids = typeIds.Where(HasNoPropertyType).Distinct().ToArray();
            if (ids.Length == 0) {
                return null;
            }
            // Placeholders are written before the await, so a concurrent call treats these ids as
            // loaded and skips them. A type that owns no properties also ends up counted as
            // loaded.
            foreach (int id in ids) {
                this.propertyDefinitions[id] = new PropertyDefinition[0];
            }
            return await InvokeAsync<PropertyDefinitionInfo[]>(MethodNames.GetPropertyDefinitions, ids);
        }
        IEnumerable<PropertyDefinition> GetProperties(int typeId) {
            // Reversed so the root-most base comes first. For a chain 10→7→3 the order is 3, 7,
            // 10.
            IEnumerable<int> typeIds = GetTypeHierarchy(typeId).Reverse();
            // Under a restricted license only the first count levels from the root are used: 3 by
            // default, 5 on Wpf and 6 on WinRt. For example, a Wpf chain of eight types yields
            // properties from only its five root-most types.
            if (LicenseStatus.GetCurrent().IsRestricted()) {
                int count = 3;
                if (Client.Platform == Platform.Wpf) {
                    count = 5;
                } else if (Client.Platform == Platform.WinRt || Client.SubPlatform == Platform.WinRt) {
                    count = 6;
                }
                typeIds = typeIds.Take(count);
            }
            foreach (int id in typeIds) {
                PropertyDefinition[] definitions;
                // Types with no entry contribute no properties.
                if (this.propertyDefinitions.TryGetValue(id, out definitions)) {
                    foreach (PropertyDefinition definition in definitions) {
                        yield return definition;
                    }
                }
            }
        }
        /// <summary>
        /// Requires both the owner type and the property type definitions to be cached already, or
        /// it throws InvalidOperationException.
        /// </summary>
        PropertyDefinition GetPreperty(PropertyDefinitionInfo propertyDefinitionInfo) {
            TypeDefinitionInfo ownerTypeDefinitionInfo;
            if (!this.typeDefinitions.TryGetValue(propertyDefinitionInfo.OwnerTypeId, out ownerTypeDefinitionInfo)) {
                throw new InvalidOperationException("could not get ownerTypeInfo");
            }
            TypeDefinitionInfo propertyTypeDefinitionInfo;
            if (!this.typeDefinitions.TryGetValue(propertyDefinitionInfo.PropertyTypeId, out propertyTypeDefinitionInfo)) {
                throw new InvalidOperationException("could not get propertyTypeInfo");
            }
            string typeFullName = null;
            string description = null;
            TypeConverter converter = null;
            UITypeEditor editor = null;
            // Category priority: start with Miscellaneous, use Brushes for brush-typed properties,
            // else Attached when the name has a dot. A category sent by the service wins, else a
            // non-null one from DependencyObjectMetadata. For example, a non-brush "Grid.Row" with
            // neither source ends up as Attached.
            string category = Categories.Miscellaneous;
            if (propertyTypeDefinitionInfo != null) {
                typeFullName = propertyTypeDefinitionInfo.FullTypeName;
                converter = GetStandardValuesConverter(propertyTypeDefinitionInfo);
                editor = GetEditor(propertyTypeDefinitionInfo);
                if (propertyTypeDefinitionInfo.OfTypeBrush()) {
                    category = Categories.Brushes;
                } else if (propertyDefinitionInfo.PropertyName.IndexOf('.') != -1) {
                    category = Categories.Attached;
                }
            }
            if (propertyDefinitionInfo.PropertyCategory != null) {
                category = propertyDefinitionInfo.PropertyCategory;
            } else if (ownerTypeDefinitionInfo != null) {
                category = DependencyObjectMetadata.GetCategory(ownerTypeDefinitionInfo, propertyDefinitionInfo.PropertyName) ?? category;
            }

            if (propertyDefinitionInfo.PropertyDescription != null) {
                description = propertyDefinitionInfo.PropertyDescription;
            } else {
                DevelopmentDescriptions developmentDescriptions;
                // Descriptions are cached per AssemblyFullName. A null result from Create is
                // stored too, so later lookups find the key and do not call Create again for that
                // assembly.
                if (!this.assemblyDevelopmentDescriptions.TryGetValue(ownerTypeDefinitionInfo.AssemblyFullName, out developmentDescriptions)) {
                    // Created from the short AssemblyName, although the cache key is the full
                    // assembly name.
                    developmentDescriptions = DevelopmentDescriptions.Create(Client.Platform, Client.PlatformVersion, ownerTypeDefinitionInfo.AssemblyName);
                    this.assemblyDevelopmentDescriptions[ownerTypeDefinitionInfo.AssemblyFullName] = developmentDescriptions;
                }
                if (developmentDescriptions != null) {
                    description = developmentDescriptions.GetPropertyText(ownerTypeDefinitionInfo, propertyDefinitionInfo.PropertyName);

                }
            }

            return PropertyDefinition.Create(
                name: propertyDefinitionInfo.PropertyName,
                category: category,
                description: description,
                defaultValue: propertyDefinitionInfo.DefaultValueString,
                readOnly: propertyDefinitionInfo.IsReadOnly,
                typeConverter: converter,
                uiTypeEditor: editor,
                propertyType: typeFullName
                );
        }
        TypeConverter GetStandardValuesConverter(TypeDefinitionInfo typeInfo) {
            TypeConverter converter;
            // A converter registered under the full type name takes precedence over any standard
            // values.
            if (this.typeFullNameToConverterMap.TryGetValue(typeInfo.FullTypeName, out converter)) {
                return converter;
            }
            if (typeInfo.StandardValues != null) {
                // The extra empty and inconclusive entries are offered only for dependency-object
                // or nullable types.
                bool includeEmptyAndInconclusive = typeInfo.IsDependencyObject || typeInfo.IsNullable;
                converter = new StandardValuesConverter(typeInfo.StandardValues, typeInfo.StandardValuesExclusive, includeEmptyAndInconclusive);
                // Cached by full type name, so later properties of the same type share this
                // converter instance.
                this.typeFullNameToConverterMap[typeInfo.FullTypeName] = converter;
                return converter;
            }
            return null;
        }
        UITypeEditor GetEditor(TypeDefinitionInfo typeInfo) {
            UITypeEditor editor;
            // Only exact full-name matches get an editor; every other type gets null.
            if (this.typeFullNameToEditorMap.TryGetValue(typeInfo.FullTypeName, out editor)) {
                return editor;
            }
            return null;
        }

        async Task<bool> InheritsFromAsync(TypeDefinitionInfo typeDefinition, string typeFullName) {
            // Climbs one base level per loop and stops at the first exact name match or when no
            // further base is known.
            while (typeDefinition != null) {
                if (typeDefinition.FullTypeName == typeFullName) {
                    return true;
                }
                typeDefinition = await GetBasetypeDefinitionAsync(typeDefinition);
            }
            return false;
        }
        async Task<TypeDefinitionInfo> GetBasetypeDefinitionAsync(TypeDefinitionInfo typeDefinition) {
            int baseTypeId;
            // With no recorded base, null is returned and the walk ends. Otherwise
            // GetTypeDefinitionAsync may send a request if the base type is not cached yet.
            if (this.typeIdToBaseTypeIdMap.TryGetValue(typeDefinition.TypeId, out baseTypeId)) {
                return await GetTypeDefinitionAsync(baseTypeId);
            }
            return null;
        }

        /// <summary>
        /// Used as a Where predicate to select type ids not yet cached.
        /// </summary>
        Boolean HasNoType(int typeId) {
            return !this.typeDefinitions.ContainsKey(typeId);
        }
        /// <summary>
        /// Used as a Where predicate to select type ids that still have no property entry.
        /// </summary>
        Boolean HasNoPropertyType(int typeId) {
            return !this.propertyDefinitions.ContainsKey(typeId);
        }
        /// <summary>
        /// A lazy iterator that yields typeId first and then each mapped base, reusing the
        /// parameter as the out variable. For example, with 10→7 and 7→3 recorded, 10 yields 10, 7,
        /// 3.
        /// </summary>
        IEnumerable<Int32> GetTypeHierarchy(Int32 typeId) {
            yield return typeId;
            while (this.typeIdToBaseTypeIdMap.TryGetValue(typeId, out typeId)) {
                yield return typeId;
            }
        }
    }
}
