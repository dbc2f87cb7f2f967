/*
 * Wraps one UI Automation element as a node in the explorer tree, giving it a display name, child
 * nodes and a property list. Child elements come from AutomationService and are wrapped in new
 * nodes that share the same owning view model, so the tree grows one level each time a node loads
 * its children. Property values are read from the element when the list is built, paired with the
 * static definitions declared below. The invoke methods act on the same element the node was built
 * with.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.Automation {
    public class AutomationElementNode : Node {
        /// <summary>
        /// The wrapped automation element, set once in the constructor; the view model passed
        /// alongside it goes to the base class and is reached through Owner.
        /// </summary>
        private AutomationElement owner;

        /// <summary>
        /// One static definition per automation property shown by LoadProperties, shared by every
        /// instance so all nodes pair their values with the same definition objects.
        /// </summary>
        private static readonly PropertyDefinition acceleratorKeyProperty = PropertyDefinition.Create("AcceleratorKey", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition accessKeyProperty = PropertyDefinition.Create("AccessKey", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition automationIdProperty = PropertyDefinition.Create("AutomationId", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition boundingRectangleProperty = PropertyDefinition.Create("BoundingRectangle", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition classNameProperty = PropertyDefinition.Create("ClassName", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition controlTypeProperty = PropertyDefinition.Create("ControlType", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition frameworkIdProperty = PropertyDefinition.Create("FrameworkId", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition hasKeyboardFocusProperty = PropertyDefinition.Create("HasKeyboardFocus", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition helpTextProperty = PropertyDefinition.Create("HelpText", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isContentElementProperty = PropertyDefinition.Create("IsContentElement", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isControlElementProperty = PropertyDefinition.Create("IsControlElement", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isEnabledProperty = PropertyDefinition.Create("IsEnabled", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isKeyboardFocusableProperty = PropertyDefinition.Create("IsKeyboardFocusable", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isOffscreenProperty = PropertyDefinition.Create("IsOffscreen", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isPasswordProperty = PropertyDefinition.Create("IsPassword", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition isRequiredForFormProperty = PropertyDefinition.Create("IsRequiredForForm", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition itemStatusProperty = PropertyDefinition.Create("ItemStatus", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition itemTypeProperty = PropertyDefinition.Create("ItemType", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition localizedControlTypeProperty = PropertyDefinition.Create("LocalizedControlType", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition nameProperty = PropertyDefinition.Create("Name", null, "Automation", null, "", null, false, false, true, null, null, null, null);
        private static readonly PropertyDefinition orientationProperty = PropertyDefinition.Create("Orientation", null, "Automation", null, "", null, false, false, true, null, null, null, null);

        public AutomationElementNode(IHierarchicalViewModel owner, AutomationElement element)
            : base(owner) {
            // Rejected at once, since the constructor and every member read through the element.
            if (element == null) {
                throw new ArgumentNullException("element");
            }

            this.owner = element;
            // The display name prefers the class name; when that is null or empty, the control
            // type's programmatic name is used instead.
            var name = element.Current.ClassName;
            if (String.IsNullOrEmpty(name)) {
                name = element.Current.ControlType.ProgrammaticName;
                // The prefix "ControlType." is 12 characters long, so Substring(12) drops exactly
                // that prefix; for example "ControlType.Button" becomes "Button". A name without
                // the prefix is kept unchanged.
                if (name.StartsWith("ControlType.", StringComparison.Ordinal)) {
                    name = name.Substring(12);
                }
            }

            DisplayName = name;
        }

        /// <summary>
        /// Gives AutomationViewModel access to the wrapped element, so it can invoke patterns on
        /// whichever node is selected.
        /// </summary>
        internal AutomationElement Element() {
            return owner;
        }

        #region Automation

        /// <summary>
        /// Gets the automation id.
        /// </summary>
        /// <value>The automation id.</value>
        public string AutomationId {
            get {
                // Read through Current on every call, so the value reflects the element's present
                // state rather than one stored at construction.
                return owner.Current.AutomationId;
            }
        }

        /// <summary>
        /// Whether the automation id has been set.
        /// </summary>
        public bool HasAutomationId {
            get {
                // Both a null id and an empty id count as unset.
                return !String.IsNullOrEmpty(this.AutomationId);
            }
        }

        #endregion

        #region ViewNode Overrides

        /// <summary>
        /// Loads the child nodes.
        /// </summary>
        /// <returns>A list of child nodes.</returns>
        protected override async Task<Node[]> LoadNodesAsync() {
            // Fetches this element's children from the service and wraps each one with the same
            // owning view model. Each new node can then load its own children the same way.
            var children = await AutomationService.GetElementsAsync(this.owner);
            return children.Select(this.FromElement).ToArray();
        }

        private AutomationElementNode FromElement(AutomationElement element) {
            return new AutomationElementNode(this.Owner, element);
        }

        #region Properties

        /// <summary>
        /// Loads the properties.
        /// </summary>
        /// <returns>A list of properties.</returns>
        protected override PropertyCollection LoadProperties() {
            var properties = new PropertyCollection(null);
            var info = owner.Current;
            properties.AddProperty(acceleratorKeyProperty, info.AcceleratorKey);
            properties.AddProperty(accessKeyProperty, info.AccessKey);
            properties.AddProperty(automationIdProperty, info.AutomationId);

            var rect = info.BoundingRectangle;
            // An empty rectangle keeps Unresolved.Text. Otherwise X, Y, Width and Height are
            // passed to the resource format; for example, a rectangle at 10,20 sized 100 by 30
            // passes 10, 20, 100 and 30.
            string value = Unresolved.Text;
            if (!rect.IsEmpty) {
                value = TextFormatter.Format(ResourcesStrings.VisualNodePropertyBoundingRectangleFormat, rect.X, rect.Y, rect.Width, rect.Height);
            }

            properties.AddProperty(boundingRectangleProperty, value);
            properties.AddProperty(classNameProperty, info.ClassName);
            // Unlike DisplayName, this shows the full programmatic name, including its
            // "ControlType." prefix.
            properties.AddProperty(controlTypeProperty, info.ControlType.ProgrammaticName);
            properties.AddProperty(frameworkIdProperty, info.FrameworkId);
            // Boolean flags are shown as YesNo values here and below, rather than as raw true or
            // false.
            properties.AddProperty(hasKeyboardFocusProperty, info.HasKeyboardFocus ? YesNo.Yes : YesNo.No);
            properties.AddProperty(helpTextProperty, info.HelpText);
            properties.AddProperty(isContentElementProperty, info.IsContentElement ? YesNo.Yes : YesNo.No);
            properties.AddProperty(isControlElementProperty, info.IsControlElement ? YesNo.Yes : YesNo.No);
            properties.AddProperty(isEnabledProperty, info.IsEnabled ? YesNo.Yes : YesNo.No);
            properties.AddProperty(isKeyboardFocusableProperty, info.IsKeyboardFocusable ? YesNo.Yes : YesNo.No);
            properties.AddProperty(isOffscreenProperty, info.IsOffscreen ? YesNo.Yes : YesNo.No);
            properties.AddProperty(isPasswordProperty, info.IsPassword ? YesNo.Yes : YesNo.No);
            properties.AddProperty(isRequiredForFormProperty, info.IsRequiredForForm ? YesNo.Yes : YesNo.No);
            properties.AddProperty(itemStatusProperty, info.ItemStatus);
            properties.AddProperty(itemTypeProperty, info.ItemType);
            properties.AddProperty(localizedControlTypeProperty, info.LocalizedControlType);
            properties.AddProperty(nameProperty, info.Name);
            properties.AddProperty(orientationProperty, info.Orientation);
            return properties;
        }

        #endregion

        #endregion

        #region Automation Methods

        public bool IsInvokePatternAvailable() {
            // Asks the element directly whether it supports the invoke pattern; the value comes
            // back as an object and is unboxed to bool.
            return (bool)this.owner.GetCurrentPropertyValue(AutomationElement.IsInvokePatternAvailableProperty);
        }

        public void InvokePatternInvoke() {
            // Checked first, because GetCurrentPattern throws when the element does not support
            // the requested pattern. Without support, the call does nothing.
            if (this.IsInvokePatternAvailable()) {
                var invokePattern = (InvokePattern)this.owner.GetCurrentPattern(InvokePattern.Pattern);
                invokePattern.Invoke();
            }
        }

        #endregion
    }
}
