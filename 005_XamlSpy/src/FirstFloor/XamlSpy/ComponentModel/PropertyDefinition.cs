using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// A row of a property grid: its name, how it is shown (category, display name, description)
    /// and edited (converter, editor); PropertyCollection holds the rows with their values.
    /// </summary>
    public class PropertyDefinition
    {
        public const string CatBehavior = "Behavior";

        private PropertyDefinition()
        {
        }

        public string Name { get; private set; }

        /// <summary>
        /// The type of the values, where the row holds one type only; null where it is taken from
        /// the value.
        /// </summary>
        public Type Type { get; private set; }

        public string Category { get; private set; }

        public string Description { get; private set; }

        public string DisplayName { get; private set; }

        public object DefaultValue { get; private set; }

        public bool IsReadOnly { get; private set; }

        public bool IsExpandable { get; private set; }

        public bool IsVisible { get; private set; }

        public TypeConverter TypeConverter { get; private set; }

        public UITypeEditor UITypeEditor { get; private set; }

        public string HelpUriString { get; private set; }

        public bool IsBrowsable { get; private set; }

        /// <summary>
        /// The full name of the property's type in the inspected app.
        /// </summary>
        public string PropertyType { get; private set; }

        /// <summary>
        /// An attached property is named after its owner type: "Grid.Row".
        /// </summary>
        public bool IsAttachedProperty
        {
            get { return this.Name.IndexOf('.') != -1; }
        }

        public static PropertyDefinition Create(string name, Type type = null, string category = null, string displayName = null, string description = null,
            object defaultValue = null, bool readOnly = false, bool expandable = false, bool visible = true, TypeConverter typeConverter = null,
            UITypeEditor uiTypeEditor = null, string helpUriString = null, bool? isBrowsable = null, string propertyType = null)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return new PropertyDefinition
            {
                Name = name,
                Type = type,
                Category = category,
                Description = description,
                DisplayName = displayName,
                DefaultValue = defaultValue,
                IsReadOnly = readOnly,
                IsExpandable = expandable,
                IsVisible = visible,
                TypeConverter = typeConverter,
                UITypeEditor = uiTypeEditor,
                HelpUriString = helpUriString,
                IsBrowsable = isBrowsable ?? true,
                PropertyType = propertyType
            };
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
