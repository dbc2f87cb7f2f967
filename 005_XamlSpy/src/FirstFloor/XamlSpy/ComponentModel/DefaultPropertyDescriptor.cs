using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// A row of a PropertyCollection as the grid sees it: reading, setting and resetting go to the
    /// collection.
    /// </summary>
    public class DefaultPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyCollection owner;
        private readonly PropertyDefinition definition;

        public DefaultPropertyDescriptor(PropertyCollection owner, PropertyDefinition definition, Attribute[] attributes)
            : base(definition.Name, new Attribute[] { new CategoryAttribute(definition.Category ?? Categories.Miscellaneous) }.Concat(attributes ?? new Attribute[0]).ToArray())
        {
            this.owner = owner;
            this.definition = definition;
        }

        public PropertyDefinition Definition
        {
            get { return this.definition; }
        }

        public override string DisplayName
        {
            get { return this.definition.DisplayName ?? this.definition.Name; }
        }

        public override string Description
        {
            get { return this.definition.Description; }
        }

        /// <summary>
        /// The type of the property in the inspected app, or else the type of the value held.
        /// </summary>
        public string ActualPropertyTypeFullName
        {
            get { return this.definition.PropertyType ?? this.PropertyType.FullName; }
        }

        /// <summary>
        /// A bound value shows a mark with where it comes from.
        /// </summary>
        public PropertyValueUIItem[] PropertyValueUIItems
        {
            get
            {
                var value = this.owner.GetPropertyValue(this.definition);
                if (value == null || value.Source != PropertyValueSource.LocalBinding)
                {
                    return null;
                }
                return new[] { new PropertyValueUIItem(SystemIcons.Information.ToBitmap(), (context, descriptor, item) => { }, value.SourceDescription) };
            }
        }

        public override Type ComponentType
        {
            get { return typeof(PropertyCollection); }
        }

        public override bool IsReadOnly
        {
            get { return this.definition.IsReadOnly || this.owner.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get
            {
                if (this.definition.Type != null)
                {
                    return this.definition.Type;
                }
                var value = GetValue(this.owner);
                return value != null ? value.GetType() : typeof(string);
            }
        }

        /// <summary>
        /// The row's converter; a nested collection, or a row that is expandable, opens in place.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                if (this.definition.TypeConverter != null)
                {
                    return this.definition.TypeConverter;
                }
                if (this.definition.IsExpandable || GetValue(this.owner) is PropertyCollection)
                {
                    return new ExpandableObjectConverter();
                }
                return base.Converter;
            }
        }

        public override object GetEditor(Type editorBaseType)
        {
            if (this.definition.UITypeEditor != null && editorBaseType == typeof(UITypeEditor))
            {
                return this.definition.UITypeEditor;
            }
            return base.GetEditor(editorBaseType);
        }

        public override object GetValue(object component)
        {
            var value = this.owner.GetPropertyValue(this.definition);
            return value != null ? value.Value : null;
        }

        public override void SetValue(object component, object value)
        {
            this.owner.SetPropertyValue(this.definition, value);
        }

        /// <summary>
        /// Only a value set on the object itself can be cleared.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            var value = this.owner.GetPropertyValue(this.definition);
            return !this.IsReadOnly && value != null && (value.Source == PropertyValueSource.Local || value.Source == PropertyValueSource.LocalBinding);
        }

        public override void ResetValue(object component)
        {
            this.owner.ClearPropertyValue(this.definition);
        }

        /// <summary>
        /// The grid shows a local value in bold.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return CanResetValue(component);
        }
    }
}
