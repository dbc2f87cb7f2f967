using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// The rows of a property grid with their values, in the order they were added. The grid reads
    /// it as a component (ICustomTypeDescriptor): each listed row is a DefaultPropertyDescriptor.
    /// </summary>
    public class PropertyCollection : ICustomTypeDescriptor, IEnumerable<PropertyDefinition>, INotifyPropertyChanged
    {
        public static readonly PropertyDefinition NameProperty = PropertyDefinition.Create("Name", category: Categories.Miscellaneous, description: "The name of the item.", readOnly: true);

        private readonly List<PropertyDefinition> definitions = new List<PropertyDefinition>();
        private readonly Dictionary<PropertyDefinition, PropertyValue> values = new Dictionary<PropertyDefinition, PropertyValue>();

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyCollection()
            : this(null)
        {
        }

        public PropertyCollection(string name)
        {
            this.Name = name;
            this.AllowPropertySort = true;
        }

        public string Name { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// False where the rows are to keep the order they were added in (the members of a
        /// collection): the grid showing the collection doesn't sort them then.
        /// </summary>
        public bool AllowPropertySort { get; set; }

        /// <summary>
        /// Decides which rows are listed; all are where it is null.
        /// </summary>
        public IPropertyFilter PropertyFilter { get; set; }

        /// <summary>
        /// Adds the row with its value, or sets the value of a row already there.
        /// </summary>
        public void AddProperty(PropertyDefinition definition, object value)
        {
            AddProperty(definition, value, PropertyValueSource.Unknown, null);
        }

        public void AddProperty(PropertyDefinition definition, object value, PropertyValueSource source, string sourceDescription)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            if (!this.values.ContainsKey(definition))
            {
                this.definitions.Add(definition);
            }
            this.values[definition] = new PropertyValue { PropertyName = definition.Name, Value = value, Source = source, SourceDescription = sourceDescription };
            OnPropertyChanged(definition.Name);
        }

        public void ClearProperties()
        {
            this.definitions.Clear();
            this.values.Clear();
        }

        /// <summary>
        /// The value of the row, or null where the collection has no such row.
        /// </summary>
        public PropertyValue GetPropertyValue(PropertyDefinition definition)
        {
            PropertyValue value;
            return definition != null && this.values.TryGetValue(definition, out value) ? value : null;
        }

        public virtual string GetClassName()
        {
            return this.Name;
        }

        public virtual IEnumerator<PropertyDefinition> GetEnumerator()
        {
            return this.definitions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// An edit in the grid: the row gets the value as a local one.
        /// </summary>
        public virtual void SetPropertyValue(PropertyDefinition propertyDefinition, object value)
        {
            AddProperty(propertyDefinition, value, PropertyValueSource.Local, null);
        }

        /// <summary>
        /// A reset in the grid: the row gets its default value back.
        /// </summary>
        public virtual void ClearPropertyValue(PropertyDefinition propertyDefinition)
        {
            AddProperty(propertyDefinition, propertyDefinition.DefaultValue);
        }

        public virtual void RemoveMember(PropertyDefinition propertyDefinition)
        {
            if (this.values.Remove(propertyDefinition))
            {
                this.definitions.Remove(propertyDefinition);
                OnPropertyChanged(propertyDefinition.Name);
            }
        }

        /// <summary>
        /// Where the row's value comes from, most important first.
        /// </summary>
        public virtual Task<PropertyValueSource[]> GetValueSourcesAsync(PropertyDefinition propertyDefinition)
        {
            var value = GetPropertyValue(propertyDefinition);
            return Task.FromResult(value == null ? new PropertyValueSource[0] : new[] { value.Source });
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The rows listed: those that are browsable and visible, pass the PropertyFilter and hold
        /// the text of a PropertyFilterAttribute among the attributes (the grid's search box). The
        /// rows carry the attributes asked for, so the filter of the grid's TypeDescriptor keeps
        /// them.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var filter = attributes == null ? null : attributes.OfType<PropertyFilterAttribute>().FirstOrDefault();
            var descriptors = this
                .Where(d => d.IsBrowsable && d.IsVisible)
                .Where(d => this.PropertyFilter == null || this.PropertyFilter.IsVisible(d, this))
                .Select(d => new DefaultPropertyDescriptor(this, d, attributes))
                .Where(d => filter == null || filter.Matches(d.DisplayName))
                .ToArray();
            return new PropertyDescriptorCollection(descriptors, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return this.Name;
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        public EventDescriptorCollection GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        public override string ToString()
        {
            return GetClassName() ?? string.Empty;
        }
    }
}
