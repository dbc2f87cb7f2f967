namespace FirstFloor.XamlSpy.Services {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Gives the inspector the app's trees of objects, their types and properties, and the
    /// selection. Runs on the UI thread.
    /// </summary>
    public partial class UIService {

        public const string Name = ServiceNames.UIService;

        private readonly PropertyProvider propertyProvider = new PropertyProvider();
        private readonly StylePropertyProvider styleProvider = new StylePropertyProvider();
        private readonly ResourceDictionaryPropertyProvider resourceProvider = new ResourceDictionaryPropertyProvider();
        private readonly ObjectPropertyProvider itemProvider = new ObjectPropertyProvider();

        /// <summary>
        /// Until the service sends its own, the selection is a thick red border with a tooltip.
        /// </summary>
        private SelectionSettings selectionSettings = new SelectionSettings {
            BorderThickness = SelectionBorderThickness.Thick,
            Color = 0xFFFF0000,
            ShowTooltip = true
        };

        private WeakReference selectedElement;

        public UIService() : base(Name) {
        }

        internal SelectionSettings GetSelectionSettings() {
            return selectionSettings;
        }

        /// <summary>
        /// Selects the element in its host, or its templated parent when the settings ask for it,
        /// and tells the inspectors when raiseSelected is set.
        /// </summary>
        internal void SelectInHost(PopupAdornerHost host, FrameworkElement element, bool raiseSelected) {
            var templatedParent = element.TemplatedParent as FrameworkElement;
            if (selectionSettings.SelectTemplatedParent && templatedParent != null) {
                element = templatedParent;
            }
            selectedElement = new WeakReference(element);
            host.GetSelectionLayer().SetHidden(false);
            host.GetSelectionLayer().SetTarget(element);
            if (raiseSelected) {
                RaiseElementSelected(element);
            }
        }

        private void RaiseElementSelected(DependencyObject element) {
            var path = new[] { element }.Concat(ElementHelper.GetAncestors(element)).Select(ElementHelper.GetId).ToArray();
            RegistrationClient client = ClientRegistration.GetInstance().GetClient();
            client.InvokeCallbacks(client.GetClientIds(), ServiceNames.UICallback, RpcNames.OnElementSelected, new object[] { client.GetClientId(), path });
        }

        public void SetSelectionSettings(SelectionSettings settings) {
            if (settings == null) {
                throw new ArgumentNullException("settings");
            }
            selectionSettings = settings;
            foreach (var host in PopupAdornerHost.EnumerateAll().Where(h => h != null)) {
                host.GetSelectionLayer().RedrawSelection();
            }
        }

        public ObjectInfo[] GetRootObjects() {
            return WindowRootFinder.GetAllDependencyObjects().Select(XamlInfoExtensions.ToObjectInfo).ToArray();
        }

        public ObjectInfo[] GetChildren(Guid id) {
            return ElementHelper.GetTreeChildren(FindObject(id)).Select(XamlInfoExtensions.ToObjectInfo).ToArray();
        }

        /// <summary>
        /// The children of each object of a path, in order, after the root objects when they are
        /// asked for; the inspector loads a selection path it doesn't hold yet with one call.
        /// </summary>
        public ObjectInfoCollection[] GetChildrenCollections(Guid[] ids, bool includeRootObjects) {
            var collections = new List<ObjectInfoCollection>();
            if (includeRootObjects) {
                collections.Add(new ObjectInfoCollection { OwnerDependencyId = Guid.Empty, Items = GetRootObjects() });
            }
            foreach (Guid id in ids) {
                collections.Add(new ObjectInfoCollection { OwnerDependencyId = id, Items = GetChildren(id) });
            }
            return collections.ToArray();
        }

        public string GetXaml(Guid id, int maxFrameworkElementCount) {
            DependencyObject element = FindObject(id);
            if (ElementHelper.GetAllLoadedRoots(element).OfType<FrameworkElement>().Take(maxFrameworkElementCount + 1).Count() > maxFrameworkElementCount) {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The element holds more than {0} framework elements.", maxFrameworkElementCount));
            }
            return XamlWriter.Save(element);
        }

        /// <summary>
        /// An empty id clears the selection of every window.
        /// </summary>
        public void SelectElement(Guid id, bool raiseSelected) {
            if (id == Guid.Empty) {
                selectedElement = null;
                foreach (var host in PopupAdornerHost.EnumerateAll().Where(h => h != null)) {
                    host.GetSelectionLayer().SetTarget(null);
                }
                return;
            }
            var element = FindObject(id) as FrameworkElement;
            if (element == null) {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Object {0} is no framework element.", id));
            }
            SelectInHost(PopupAdornerHost.GetUIDecorator(element) ?? PopupAdornerHost.GetDefault(), element, raiseSelected);
        }

        /// <summary>
        /// Tells the inspectors again which element is selected.
        /// </summary>
        public void SyncSelectedElement() {
            var element = selectedElement == null ? null : selectedElement.Target as DependencyObject;
            if (element != null) {
                RaiseElementSelected(element);
            }
        }

        public BaseTypeDefinitionInfo GetTypeDefinition(int typeId) {
            return FindType(typeId).ToBaseTypeInfo();
        }

        public TypeDefinitionInfo[] GetTypeDefinitions(int[] typeIds) {
            return typeIds.Select(FindType).Select(XamlInfoExtensions.ToTypeInfo).ToArray();
        }

        /// <summary>
        /// The properties each type declares itself; the inspector joins them along the hierarchy.
        /// </summary>
        public PropertyDefinitionInfo[] GetPropertyDefinitions(int[] typeIds) {
            return typeIds.Select(FindType)
                .SelectMany(type => type.GetProperties().Where(p => p.GetOwnerType() == type))
                .Select(XamlInfoExtensions.ToPropertyInfo).ToArray();
        }

        public PropertyDefinitionInfo[] GetAttachedPropertyDefinitions() {
            return propertyProvider.GetProperties().Select(XamlInfoExtensions.ToPropertyInfo).ToArray();
        }

        public PropertyValue[] GetPropertyValues(ObjectIdentifier id, bool includeAttached) {
            object value = FindValue(id);
            return GetSerializer(value).GetPropertyValues(id, value, includeAttached).ToArray();
        }

        public PropertyValueSource[] GetPropertyValueSources(ObjectIdentifier id, string propertyName) {
            var element = FindValue(id) as DependencyObject;
            MemberInfoEntry property = element == null ? null : TypeMemberCollector.GetMembers(element.GetType(), true).FirstOrDefault(p => p.GetName() == propertyName);
            if (property == null || property.GetDependencyProperty() == null) {
                return new[] { PropertyValueSource.Unknown };
            }
            object localValue = element.ReadLocalValue(property.GetDependencyProperty());
            if (localValue is BindingExpressionBase) {
                return new[] { PropertyValueSource.LocalBinding };
            }
            if (localValue != DependencyProperty.UnsetValue) {
                return new[] { PropertyValueSource.Local };
            }
            return new[] { DependencyPropertyHelper.GetValueSource(element, property.GetDependencyProperty()).BaseValueSource == BaseValueSource.Inherited ? PropertyValueSource.Inherited : PropertyValueSource.Unknown };
        }

        public PropertyValue[] SetPropertyValue(ObjectIdentifier id, string propertyName, string value, bool includeAttached) {
            object target = FindValue(id);
            GetSerializer(target).SetPropertyValue(target, propertyName, value);
            return GetPropertyValues(id, includeAttached);
        }

        public PropertyValue[] ClearPropertyValue(ObjectIdentifier id, string propertyName, bool includeAttached) {
            object target = FindValue(id);
            GetSerializer(target).SetValueText(target, propertyName);
            return GetPropertyValues(id, includeAttached);
        }

        public PropertyValue[] RemoveMember(ObjectIdentifier id, string memberName, bool includeAttached) {
            object target = FindValue(id);
            GetSerializer(target).ApplyValue(target, memberName);
            return GetPropertyValues(id, includeAttached);
        }

        /// <summary>
        /// Objects whose automation name, tag or automation id is the search term, across all roots.
        /// </summary>
        public ObjectInfo[] Search(SearchQuery query) {
            var request = new SearchRequestInfo { Title = query.SearchTerm, Tag = query.SearchTerm, MaxResults = query.MaxResults };
            return WindowRootFinder.GetAllDependencyObjects().SelectMany(root => SearchImpl(request, root)).Take(query.MaxResults).ToArray();
        }

        private static TypeMetadata FindType(int typeId) {
            TypeMetadata type = TypeMetadata.FromId(typeId);
            if (type == null) {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Type {0} is unknown.", typeId));
            }
            return type;
        }

        private static DependencyObject FindObject(Guid id) {
            DependencyObject element = ElementHelper.FindById(id);
            if (element == null) {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Object {0} is unknown or gone.", id));
            }
            return element;
        }

        /// <summary>
        /// The object, or the value its property path leads to: member names joined with '.'.
        /// </summary>
        private object FindValue(ObjectIdentifier id) {
            object value = FindObject(id.DependencyId);
            if (!string.IsNullOrEmpty(id.PropertyPath)) {
                foreach (string member in id.PropertyPath.Split('.')) {
                    value = GetSerializer(value).GetMemberValue(value, member);
                }
            }
            return value;
        }

        private ValueSerializerBase GetSerializer(object value) {
            if (value is Style) {
                return styleProvider;
            }
            if (value is ResourceDictionary) {
                return resourceProvider;
            }
            if (!(value is DependencyObject) && !(value is string) && value is IEnumerable) {
                return itemProvider;
            }
            return propertyProvider;
        }
    }
}
