/*
 * Presents the properties of an object held by a UI service, and of the objects it references, as
 * a tree of editable property collections. CreateAsync fetches the root's type definition and
 * fills the root from values it is given. Each property or member whose value is an ObjectInfo
 * becomes a child collection that fetches its own values on first enumeration. Types with no
 * collection kind are filled as named properties, and any other kind is filled as a list of
 * members. Each edit is sent to the service, and the values it returns rebuild the collection. The
 * change is then reported on the UI scheduler and passed up to the root.
 */
namespace FirstFloor.XamlSpy.Presentation.UserInterface
{
    using FirstFloor.XamlSpy.ApplicationServices;
    using FirstFloor.XamlSpy.ComponentModel;
    using FirstFloor.XamlSpy.Services.Proxy;
    using FirstFloor.XamlSpy.Text;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using ServiceModel = FirstFloor.XamlSpy.Services;

    public class ObjectPropertyCollection : ObservablePropertyCollection
    {
        /// <summary>
        /// The app names the members of a collection by their index or key in brackets ("[0]",
        /// "[Key]"); they show under that name.
        /// </summary>
        private const string CollectionMemberPrefix = "[";
        /// <summary>
        /// Starting display name for each member row built in AddUIElementCollectionMembersAsync.
        /// </summary>
        private const string UnnamedItemPrefix = null;

        /// <summary>
        /// The row that adds a member: its value, one of the types the collection takes, is set as
        /// the member after the last one.
        /// </summary>
        private const string AddNewCollectionMemberName = "[]";
        private const string AddNewCollectionMemberDisplayName = "(Add new item)";

        /// <summary>
        /// Read-only row added only to a root collection of a type with no collection kind; its
        /// value is the owner's full type name.
        /// </summary>
        private static readonly PropertyDefinition IsRootCollectionProperty = PropertyDefinition.Create(
            "__IsRoot",
            null,
            "Collection",
            "Is Root Collection",
            "Determines if this collection is the root object collection.",
            null,
            readOnly: true,
            expandable: false,
            visible: true);

        private IDialogService dialogService;
        private UIServiceProxy service;
        private ObjectInfo owner;
        private TypeDefinitionInfo ownerInfo;
        private ObjectPropertyCollection parent;

        private bool propertiesLoaded;
        private bool includeAttached;

        /// <summary>
        /// Child collections take their name from the owner's type name and keep includeAttached
        /// false, so their loads and edits ask for no attached properties.
        /// </summary>
        private ObjectPropertyCollection(IDialogService dialogService, UIServiceProxy service, ObjectInfo owner, TypeDefinitionInfo ownerInfo, ObjectPropertyCollection parent)
        {
            this.dialogService = dialogService;
            this.service = service;
            this.owner = owner;
            this.ownerInfo = ownerInfo;
            this.parent = parent;
            base.Name = owner.TypeName;

            // Sorting is allowed only when the type is known and is not a collection, so member
            // lists keep the order the service returned.
            base.AllowPropertySort = this.ownerInfo != null && this.ownerInfo.CollectionType == CollectionType.None;
        }

        /// <summary>
        /// Builds a root: properties count as loaded because CreateAsync fills them right after
        /// construction, and Name is set later by the fill methods.
        /// </summary>
        private ObjectPropertyCollection(IDialogService dialogService, UIServiceProxy service, IPropertyFilter propertyFilter, ObjectInfo owner, TypeDefinitionInfo ownerInfo, bool includeAttached)
        {
            this.dialogService = dialogService;
            this.service = service;
            this.owner = owner;
            this.ownerInfo = ownerInfo;
            this.propertiesLoaded = true;
            this.includeAttached = includeAttached;
            base.PropertyFilter = propertyFilter;

            base.AllowPropertySort = this.ownerInfo != null && this.ownerInfo.CollectionType == CollectionType.None;
        }

        public override string GetClassName()
        {
            return this.owner.Name ?? string.Empty;
        }

        /// <summary>
        /// True only for collections built by CreateAsync, since only children get a parent.
        /// </summary>
        public bool IsRootCollection
        {
            get { return this.parent == null; }
        }

        public override IEnumerator<PropertyDefinition> GetEnumerator()
        {
            // Only children load lazily; the root was filled from the values passed to
            // CreateAsync.
            if (this.parent != null && !this.propertiesLoaded)
            {
                // Set before the request so that enumerating again during the load starts no
                // second request.
                this.propertiesLoaded = true;

                // Counts the ancestors up to the root, e.g. a child of a child of the root gets
                // htmLevels 2.
                int htmLevels = 0;
                ObjectPropertyCollection current = this.parent;
                while (current != null)
                {
                    htmLevels++;
                    current = current.parent;
                }

                // At 10 or more ancestors nothing is fetched and the collection stays empty.
                if (htmLevels < 10)
                {
                    this.WaitCollectionChange(this.service.GetPropertyValuesAsync(this.owner.Id, this.includeAttached), true);
                }
            }

            // The load finishes asynchronously, so the enumerator sees the collection as it is
            // now; the fetched values appear later through OnCollectionChanged.
            return base.GetEnumerator();
        }

        public override void SetPropertyValue(PropertyDefinition propertyDefinition, object value)
        {
            // set value locally
            base.SetPropertyValue(propertyDefinition, value);

            // A null value is sent as null text.
            string valueText = null;

            // set value in target object
            if (value != null)
            {
                valueText = value.ToString();
                if (propertyDefinition.TypeConverter != null)
                {
                    // A converter gives culture-independent text, so the service can parse it
                    // regardless of the local culture.
                    valueText = propertyDefinition.TypeConverter.ConvertToInvariantString(value);
                }
            }

            // The service returns the owner's values after the change, and WaitCollectionChange
            // rebuilds this collection from them without a wait animation.
            var task = this.service.SetPropertyValueAsync(this.owner, propertyDefinition.Name, valueText, this.includeAttached);
            this.WaitCollectionChange(task, false);
        }

        public override void ClearPropertyValue(PropertyDefinition propertyDefinition)
        {
            if (propertyDefinition == null)
            {
                throw new ArgumentNullException("propertyDefinition");
            }

            var task = this.service.ClearPropertyValueAsync(this.owner, propertyDefinition.Name, this.includeAttached);
            this.WaitCollectionChange(task, false);
        }

        public override void RemoveMember(PropertyDefinition propertyDefinition)
        {
            if (propertyDefinition == null)
            {
                throw new ArgumentNullException("propertyDefinition");
            }

            var task = this.service.RemoveMemberAsync(this.owner, propertyDefinition.Name, this.includeAttached);
            this.WaitCollectionChange(task, false);
        }

        public override Task<PropertyValueSource[]> GetValueSourcesAsync(PropertyDefinition propertyDefinition)
        {
            // Looked up by the owner's dependency id rather than by the whole object id.
            return this.service.GetPropertyValueSourcesAsync(this.owner.Id.DependencyId, propertyDefinition.Name);
        }

        /// <summary>
        /// Only the root raises the event, so a change anywhere in the tree is reported once, from
        /// the top.
        /// </summary>
        public override void OnCollectionChanged()
        {
            if (this.parent != null)
            {
                this.parent.OnCollectionChanged();
                return;
            }

            base.OnCollectionChanged();
        }

        private async Task AddUIElementCollectionMembersAsync(PropertyValue[] values)
        {
            // Members can be added only when the type definition lists values for new members.
            bool isContainer = this.ownerInfo.CollectionMemberValues != null;
            // The flag named isStandard is true for a read-only collection (a dictionary, a
            // style). It controls whether entries can be expanded.
            bool isStandard = this.ownerInfo.CollectionType == CollectionType.ReadOnlyCollection;

            TypeConverter collectionMemberValuesConverter = null;
            if (isContainer)
            {
                collectionMemberValuesConverter = new StandardValuesConverter(this.ownerInfo.CollectionMemberValues, true, false);
            }

            // A collection without member values cannot be edited.
            this.IsReadOnly = !isContainer;

            // Counts entries among the first 100 whose name does not start with "[", so they are
            // not counted as members.
            int collectionOffset = 0;
            // At most 100 entries become rows.
            using (IEnumerator<PropertyValue> enumerator = values.Take(100).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PropertyValue value = enumerator.Current;

                    string collectionMemberName = UnnamedItemPrefix;

                    if (!value.PropertyName.StartsWith(CollectionMemberPrefix))
                    {
                        collectionOffset++;
                        collectionMemberName = null;
                    }

                    var objectInfo = value.Value as ObjectInfo;
                    // A member that is an object becomes a child collection that loads its own
                    // values when first enumerated.
                    if (objectInfo != null)
                    {
                        var typeInfo = await this.service.GetTypeDefinitionAsync(objectInfo.TypeId).ConfigureAwait(continueOnCapturedContext: true);
                        PropertyDefinition itemPropertyDefinition = PropertyDefinition.Create(
                            value.PropertyName,
                            typeof(ObjectPropertyCollection),
                            "Misc",
                            collectionMemberName,
                            null,
                            readOnly: !isContainer,
                            expandable: isStandard,
                            visible: true,
                            typeConverter: collectionMemberValuesConverter);

                        this.AddProperty(itemPropertyDefinition, new ObjectPropertyCollection(this.dialogService, this.service, objectInfo, typeInfo, this), value.Source, value.SourceDescription);
                    }
                    else
                    {
                        var itemPropertyDefinition = PropertyDefinition.Create(value.PropertyName, null, "Misc", collectionMemberName, null, readOnly: true, expandable: isStandard, visible: true);
                        this.AddProperty(itemPropertyDefinition, value.Value, value.Source, value.SourceDescription);
                    }
                }
            }

            // add new collection member entry
            if (isContainer)
            {
                // Extra editable row whose value list comes from the same converter as the
                // members.
                PropertyDefinition addNewCollectionMemberDefinition = PropertyDefinition.Create(AddNewCollectionMemberName, typeof(string), "Misc", AddNewCollectionMemberDisplayName, null, readOnly: false, expandable: false, visible: true, typeConverter: collectionMemberValuesConverter);
                this.AddProperty(addNewCollectionMemberDefinition, null, source: PropertyValueSource.Unknown, sourceDescription: string.Empty);
            }

            // E.g. 5 values, one not starting with "[", give 4 members and a count in the name;
            // 105 values with 2 such entries in the first 100 give 103, which exceeds 100, so the
            // name says "snipped, max. 100".
            int collectionMemberCount = values.Length - collectionOffset;
            string quantity = "snipped, max. 100";
            if (collectionMemberCount <= 100)
            {
                quantity = TextFormatter.FormatQuantity(collectionMemberCount, "item");
            }
            this.Name = string.Format(
                CultureInfo.InvariantCulture,
                "{0} ({1})",
                this.owner.TypeName,
                quantity);
        }

        private async Task AddNonUIElementCollectionMembersAsync(PropertyValue[] values)
        {
            if (values == null)
            {
                throw new ApplicationException("values cannot be null");
            }

            this.Name = this.owner.TypeName;

            // Definitions come from the owner's type, not from the values, so properties the
            // service sent no value for still get a row.
            PropertyDefinition[] definitions = await this.service.GetPropertiesAsync(this.owner.TypeId).ConfigureAwait(continueOnCapturedContext: true);

            IEnumerable<PropertyDefinition> propertyDefinitions = definitions;

            this.IsReadOnly = false;

            // Attached properties are added only when they were asked for and the service reports
            // the owner as a UI element.
            bool isDepObj = this.includeAttached;
            if (isDepObj)
            {
                isDepObj = await this.service.IsUIElementAsync(this.ownerInfo).ConfigureAwait(continueOnCapturedContext: true);
            }
            if (isDepObj)
            {
                PropertyDefinition[] attachedPropertyDefinitions = await this.service.GetAttachedPropertiesAsync().ConfigureAwait(continueOnCapturedContext: true);
                // Union drops definitions that compare equal, so a definition that is in both
                // lists appears once.
                propertyDefinitions = propertyDefinitions.Union(attachedPropertyDefinitions);
            }

            if (this.IsRootCollection)
            {
                base.AddProperty(IsRootCollectionProperty, this.ownerInfo.FullTypeName);
            }

            foreach (var propDef in propertyDefinitions)
            {
                object value = propDef.DefaultValue;
                PropertyValueSource valueSource = PropertyValueSource.Unknown;
                string valueSourceDescription = null;

                // Takes the first value whose name equals the definition name by case-sensitive
                // string comparison; if none matches, the row keeps the definition's default value
                // and an Unknown source.
                PropertyValue pv = values.Where(v => propDef.Name.Equals(v.PropertyName)).FirstOrDefault();

                if (pv != null)
                {
                    value = pv.Value;
                    valueSource = pv.Source;
                    valueSourceDescription = pv.SourceDescription;
                }

                var objInfo = value as ObjectInfo;
                if (objInfo != null)
                {
                    var typeInfo = await this.service.GetTypeDefinitionAsync(objInfo.TypeId).ConfigureAwait(continueOnCapturedContext: true);
                    // Nested objects become child collections that load their values when first
                    // enumerated.
                    value = new ObjectPropertyCollection(this.dialogService, this.service, objInfo, typeInfo, this);
                }
                else
                {
                    // work around passing of enums
                    string valueString = value as string;
                    // Values that arrive as text are turned back into the property's type, e.g. an
                    // enum member, when the converter accepts strings.
                    if (propDef.TypeConverter != null && valueString != null && propDef.TypeConverter.CanConvertFrom(typeof(string)))
                    {
                        value = propDef.TypeConverter.ConvertFromInvariantString(valueString);
                    }
                }
                this.AddProperty(propDef, value, valueSource, valueSourceDescription);
            }
        }

        public static async Task<ObjectPropertyCollection> CreateAsync(IDialogService dialogService, UIServiceProxy service, IPropertyFilter propertyFilter, ObjectInfo owner, PropertyValue[] values, bool includeAttached)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            // The type definition decides how the collection is filled and whether sorting is
            // allowed, so it is fetched before construction.
            var typeInfo = await service.GetTypeDefinitionAsync(owner.TypeId).ConfigureAwait(continueOnCapturedContext: true);

            ObjectPropertyCollection instance = new ObjectPropertyCollection(dialogService, service, propertyFilter, owner, typeInfo, includeAttached);

            // The given values fill the root at once, with no extra request to the service.
            await instance.WaitCollectionChange(values).ConfigureAwait(continueOnCapturedContext: true);

            return instance;
        }

        private async Task WaitCollectionChange(PropertyValue[] values)
        {
            // A null type definition leaves the collection empty. Types that are no collection are
            // shown as a property grid, and every other collection type is shown as a list of members.
            if (this.ownerInfo != null)
            {
                if (this.ownerInfo.CollectionType == CollectionType.None)
                {
                    await this.AddNonUIElementCollectionMembersAsync(values).ConfigureAwait(continueOnCapturedContext: true);
                }
                else
                {
                    await this.AddUIElementCollectionMembersAsync(values).ConfigureAwait(continueOnCapturedContext: true);
                }
            }
        }

        /// <summary>
        /// Used after edits and lazy loads: it shows an optional placeholder, rebuilds once the
        /// values arrive, then reports the result.
        /// </summary>
        private void WaitCollectionChange(Task<PropertyValue[]> task, bool showWaitAnimation)
        {
            if (showWaitAnimation)
            {
                this.SetWaitAnimation("Refreshing properties...", null, null);
            }

            // The continuation runs on the UI scheduler whether the rebuild succeeded, failed or
            // was canceled.
            WaitCollectionChange(task).ContinueWith(this.OnPropertyCollectionChanged, ThreadHelper.UIScheduler);
        }

        private async Task WaitCollectionChange(Task<PropertyValue[]> task)
        {
            PropertyValue[] values = await task.ConfigureAwait(continueOnCapturedContext: true);

            // Clearing after the values arrive also removes the wait placeholder.
            this.ClearProperties();

            await this.WaitCollectionChange(values).ConfigureAwait(continueOnCapturedContext: true);
        }

        private void SetWaitAnimation(string description, string value, string displayName)
        {
            this.ClearProperties();
            // Placeholder row with isBrowsable false, carrying only the given description and
            // value.
            base.AddProperty(PropertyDefinition.Create("__WaitAnimation", null, "Misc", displayName, description, null, readOnly: true, expandable: false, visible: true, typeConverter: null, uiTypeEditor: null, helpUriString: null, isBrowsable: false), value);
        }

        private void OnPropertyCollectionChanged(Task task)
        {
            // A failure is shown in an error dialog and raises no change event; a canceled rebuild
            // does neither.
            if (task.IsFaulted)
            {
                this.dialogService.ShowError("Error changing or migrating collection", task.Exception);
            }
            else if (!task.IsCanceled)
            {
                this.OnCollectionChanged();
            }
        }
    }
}
