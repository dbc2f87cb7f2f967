using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.UI;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// RPC service "UI": the app's visual tree, its objects' types and property values, the
    /// selection drawn by the overlay, and the events reported to listening clients. Objects are
    /// named by the ids VisualTreeHelperEx hands out, values of their properties by a path of
    /// property names below them. Calls arrive on the UI thread.
    /// </summary>
    public partial class UIService : RpcService
    {
        /// <summary>
        /// Results of a search when the query sets no maximum.
        /// </summary>
        private const int MaxResults = 100;

        private EventMonitor eventMonitor;

        public UIService()
            : base(ServiceNames.UIService)
        {
            // The pointer and key events of the app's root come through the event monitor.
            if (VisualCues.Root.IsAvailable)
                this.eventMonitor = new EventMonitor(this, VisualCues.Root.Element);
            else
                VisualCues.Root.Available += (sender, e) => this.eventMonitor = new EventMonitor(this, VisualCues.Root.Element);
        }

        public void SetSelectionSettings(SelectionSettings settings)
        {
            uint argb = settings.Color;
            VisualCues.Selection.SelectionColor = ColorHelper.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            VisualCues.Selection.UseAnimation = settings.Animate;
        }

        public ObjectInfo[] GetRootObjects()
        {
            return VisualTreeHelperEx.GetRootObjects().Select(o => o.CreateInfo()).ToArray();
        }

        public ObjectInfo[] GetChildren(Guid id)
        {
            return GetDependencyObject(id).Elements().Select(o => o.CreateInfo()).ToArray();
        }

        /// <summary>
        /// The children of each object on a path down the tree, in path order; the root objects
        /// come first when asked for.
        /// </summary>
        public ObjectInfoCollection[] GetChildrenCollections(Guid[] ids, bool includeRootObjects)
        {
            var result = new List<ObjectInfoCollection>();
            if (includeRootObjects)
                result.Add(new ObjectInfoCollection { OwnerDependencyId = Guid.Empty, Items = GetRootObjects() });
            foreach (var id in ids)
                result.Add(new ObjectInfoCollection { OwnerDependencyId = id, Items = GetChildren(id) });
            return result.ToArray();
        }

        public string GetXaml(Guid id, int maxFrameworkElementCount)
        {
            return XamlWriter.GetXaml(GetDependencyObject(id), new XamlWriterSettings { MaxFrameworkElementCount = maxFrameworkElementCount });
        }

        /// <summary>
        /// Guid.Empty clears the outline.
        /// </summary>
        public void SelectElement(Guid id, bool raiseSelected)
        {
            if (id == Guid.Empty)
            {
                VisualCues.Selection.SelectedElement = null;
                return;
            }
            var element = GetDependencyObject(id) as FrameworkElement;
            if (element == null)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Object {0} is not a framework element", id));
            BeginSelectElement(element, raiseSelected);
        }

        /// <summary>
        /// Tells the inspectors again which element is selected.
        /// </summary>
        public void SyncSelectedElement()
        {
            var element = VisualCues.Selection.SelectedElement;
            if (element != null)
                BeginSelectElement(element, true);
        }

        public BaseTypeDefinitionInfo GetTypeDefinition(int typeId)
        {
            return TypeDefinition.GetTypeDefinition(typeId).CreateBaseTypeInfo();
        }

        public TypeDefinitionInfo[] GetTypeDefinitions(int[] typeIds)
        {
            return typeIds.Select(id => TypeDefinition.GetTypeDefinition(id).CreateInfo()).ToArray();
        }

        /// <summary>
        /// The properties each type declares itself.
        /// </summary>
        public PropertyDefinitionInfo[] GetPropertyDefinitions(int[] typeIds)
        {
            return typeIds.SelectMany(id => TypeDefinition.GetTypeDefinition(id).DeclaredProperties)
                .Where(p => !p.IsHidden)
                .Select(p => p.CreateInfo())
                .ToArray();
        }

        public PropertyDefinitionInfo[] GetAttachedPropertyDefinitions()
        {
            return PropertyAdapters.ObjectAdapter.AttachedProperties.Select(p => p.CreateInfo()).ToArray();
        }

        public PropertyValue[] GetPropertyValues(ObjectIdentifier id, bool includeAttached)
        {
            var o = GetObject(id);
            return PropertyAdapters.GetPropertyAdapter(o).GetNonDefaultPropertyValues(id, o, includeAttached).ToArray();
        }

        /// <summary>
        /// Where the value of a property comes from; empty while it has its default value.
        /// </summary>
        public PropertyValueSource[] GetPropertyValueSources(ObjectIdentifier id, string propertyName)
        {
            return GetPropertyValues(id, propertyName.Contains("."))
                .Where(v => v.PropertyName == propertyName)
                .Select(v => v.Source)
                .ToArray();
        }

        public PropertyValue[] SetPropertyValue(ObjectIdentifier id, string propertyName, string value, bool includeAttached)
        {
            var o = GetObject(id);
            PropertyAdapters.GetPropertyAdapter(o).SetPropertyValue(o, propertyName, value);
            return GetPropertyValues(id, includeAttached);
        }

        public PropertyValue[] ClearPropertyValue(ObjectIdentifier id, string propertyName, bool includeAttached)
        {
            var o = GetObject(id);
            PropertyAdapters.GetPropertyAdapter(o).ClearPropertyValue(o, propertyName);
            return GetPropertyValues(id, includeAttached);
        }

        public PropertyValue[] RemoveMember(ObjectIdentifier id, string memberName, bool includeAttached)
        {
            var o = GetObject(id);
            PropertyAdapters.GetPropertyAdapter(o).RemoveProperty(o, memberName);
            return GetPropertyValues(id, includeAttached);
        }

        /// <summary>
        /// Elements whose name or type name holds the search term, ignoring case, in tree order.
        /// </summary>
        public ObjectInfo[] Search(SearchQuery query)
        {
            string term = query.SearchTerm ?? string.Empty;
            Func<string, bool> matches = s => s != null && s.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
            return VisualTreeHelperEx.GetRootObjects()
                .SelectMany(root => root.DescendantsAndSelf())
                .Where(o => matches(o.GetName()) || matches(o.GetType().DisplayName()))
                .Take(query.MaxResults > 0 ? query.MaxResults : MaxResults)
                .Select(o => o.CreateInfo())
                .ToArray();
        }

        public StatisticsItem[] GetStatistics(Guid id)
        {
            return GetDependencyObject(id).GetStatistics().ToArray();
        }

        /// <summary>
        /// Applies XAML edits to the elements found by their paths below the given object.
        /// </summary>
        public void UpdateXaml(Guid id, XOperationSet[] sets)
        {
            new XamlAdapter(GetDependencyObject(id)).Apply(sets);
        }

        /// <summary>
        /// The client is sent the enabled events of the app ("uic".OnRemoteClientEvent) until it
        /// unregisters.
        /// </summary>
        public void RegisterEventListener(Guid clientId)
        {
            EventMonitor.RegisterEventListener(clientId);
        }

        public void UnregisterEventListener(Guid clientId)
        {
            EventMonitor.UnregisterEventListener(clientId);
        }

        public EventInfo[] GetEvents()
        {
            return EventMonitor.EventFilter.GetEvents().ToArray();
        }

        public void EnableEvents(string[] eventNames)
        {
            EventMonitor.EventFilter.EnableEvents(eventNames);
        }

        /// <summary>
        /// Outlines the element; raiseSelected also tells the inspectors, with the ids from the
        /// element up to its root ("uic".OnElementSelected).
        /// </summary>
        internal void BeginSelectElement(FrameworkElement element, bool raiseSelected)
        {
            VisualCues.Selection.SelectedElement = element;
            if (raiseSelected)
            {
                var client = XamlSpyConnection.Current.Client;
                var selectionPath = element.AncestorsAndSelf().Select(o => o.GetId()).ToArray();
                client.BroadcastAsync(ClientType.Explorer, "uic", "OnElementSelected", client.ClientId, selectionPath);
            }
        }

        /// <summary>
        /// With Ctrl and Shift held, the element under the pointer is selected.
        /// </summary>
        internal void OnPointerMoved(object sender, PointerRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element != null && IsControlShiftDown())
                BeginSelectElement(element, true);
        }

        /// <summary>
        /// A key pressed with Ctrl and Shift held selects the element that has the focus.
        /// </summary>
        internal void OnKeyDown(object sender, KeyRoutedEventArgs e)
        {
            var element = VisualTreeHelperEx.GetFocusedElement();
            if (element != null && IsControlShiftDown())
                BeginSelectElement(element, true);
        }

        private static bool IsControlShiftDown()
        {
            var window = CoreWindow.GetForCurrentThread();
            return window.GetKeyState(VirtualKey.Control).HasFlag(CoreVirtualKeyStates.Down)
                && window.GetKeyState(VirtualKey.Shift).HasFlag(CoreVirtualKeyStates.Down);
        }

        private static DependencyObject GetDependencyObject(Guid id)
        {
            var o = VisualTreeHelperEx.GetObject(id);
            if (o == null)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Object {0} is not known", id));
            return o;
        }

        /// <summary>
        /// The object, or the value reached from it through the id's property path ("Items\[2]").
        /// </summary>
        private static object GetObject(ObjectIdentifier id)
        {
            object o = GetDependencyObject(id.DependencyId);
            if (!string.IsNullOrEmpty(id.PropertyPath))
            {
                foreach (var propertyName in id.PropertyPath.Split('\\'))
                    o = PropertyAdapters.GetPropertyAdapter(o).GetPropertyValue(o, propertyName);
            }
            return o;
        }
    }
}
