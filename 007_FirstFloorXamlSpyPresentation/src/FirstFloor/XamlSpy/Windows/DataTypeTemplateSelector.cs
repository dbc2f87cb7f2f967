/*
 * Chooses a DataTemplate by the item's runtime type. Each template's DataType is compared as a
 * string with the full name of the item's type, then with each base type in turn, and the first
 * template that matches wins. If nothing matches, or the item is null, DefaultTemplate is used if
 * set, and otherwise the base selector decides.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FirstFloor.XamlSpy.Windows
{
    /// <summary>
    /// ContentProperty lets templates be written in XAML directly inside the selector element, and
    /// they are added to Templates.
    /// </summary>
    [ContentProperty("Templates")]
    public class DataTypeTemplateSelector : DataTemplateSelector
    {
        private DataTemplate defaultTemplate;
        private DataTemplateCollection templates;

        public DataTypeTemplateSelector()
        {
            // The collection is created once and its setter is private; callers add templates to
            // it rather than replace it.
            this.Templates = new DataTemplateCollection();
        }

        public DataTemplate DefaultTemplate
        {
            get
            {
                return this.defaultTemplate;
            }
            set
            {
                this.defaultTemplate = value;
            }
        }

        public DataTemplateCollection Templates
        {
            get
            {
                return this.templates;
            }
            private set
            {
                this.templates = value;
            }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                var type = item.GetType();
                while (type != null)
                {
                    // DataType must hold a string; a DataType set as a Type object gives null
                    // through the cast and never matches. Example: for an item of type Ns.Derived
                    // that derives from Ns.Base, a template with DataType "Ns.Base" is found on
                    // the second pass. When two templates share a name, the first one in the
                    // collection is used.
                    var result = this.Templates.FirstOrDefault(template => string.Equals(template.DataType as string, type.FullName));
                    if (result != null)
                    {
                        return result;
                    }
                    type = type.BaseType;
                }
            }

            if (this.DefaultTemplate != null)
            {
                return this.DefaultTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
