/*
 * Provides two property-grid helpers. PropertyValueUIService answers IPropertyValueUIService
 * queries by reading the UI items carried on DefaultPropertyDescriptor instances.
 * StandardValuesConverter is a string converter that offers a fixed list of choices, with an
 * optional trailing "(None)" entry. The two types share no state, and the service keeps only its
 * change-event subscribers.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// Default <see cref="PropertyValueUIService"/> implementation.
    /// </summary>
    public class PropertyValueUIService : IPropertyValueUIService
    {
        EventHandler _propertyValueUIItemsChanged;

        /// <summary>
        /// Initializes new instance of the <see cref="PropertyValueUIService"/> class.
        /// </summary>
        public PropertyValueUIService()
        {
        }

        /// <summary>
        /// Subscribers are combined into the private delegate field, which
        /// OnPropertyValueUIItemsChanged reads when raising the event.
        /// </summary>
        public event EventHandler PropertyUIValueItemsChanged
        {
            add { _propertyValueUIItemsChanged += value; }
            remove { _propertyValueUIItemsChanged -= value; }
        }

        void OnPropertyValueUIItemsChanged()
        {
            // Invoking a null delegate would throw NullReferenceException, so the call is skipped
            // when no handler is attached.
            if (_propertyValueUIItemsChanged != null)
            {
                _propertyValueUIItemsChanged(this, EventArgs.Empty);
            }
        }

        public void AddPropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
        }

        public PropertyValueUIItem[] GetPropertyUIValueItems(ITypeDescriptorContext context, PropertyDescriptor propDesc)
        {
            // get the PropertyValueUIItems for this DefaultPropertyDescriptor object
            DefaultPropertyDescriptor desc = propDesc as DefaultPropertyDescriptor;
            // Any other descriptor type, or a null propDesc, yields null rather than an empty
            // array, so callers must handle null.
            if (desc != null)
            {
                return desc.PropertyValueUIItems;
            }

            return null;
        }

        public void NotifyPropertyValueUIItemsChanged()
        {
        }

        public void RemovePropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
        }
    }

    public class StandardValuesConverter : StringConverter
    {
        /// <summary>
        /// Holds the caller's array by reference, or a larger copy when includeNull adds the extra
        /// entry.
        /// </summary>
        private object[] m_objects;
        private bool m_exclusive;

        /// <summary>
        /// Throws ArgumentNullException for a null values array. An empty array is accepted, and
        /// with includeNull it yields a list holding only "(None)".
        /// </summary>
        public StandardValuesConverter(object[] values, bool standardValuesExclusive, bool includeNull)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            m_objects = values;
            m_exclusive = standardValuesExclusive;
            if (includeNull)
            {
                var length = m_objects.Length;
                // Array.Resize allocates a new array, so the caller's array is left as it was. For
                // example, three values become four, with "(None)" at index 3.
                Array.Resize<object>(ref m_objects, length + 1);
                m_objects[length] = "(None)";
            }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// True limits the grid to the listed values, while false also allows a value that is not
        /// in the list.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return m_exclusive;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(m_objects);
        }
    }
}
