/*
 * Event data naming an object, one of its properties and that property's new value as a string.
 */
using System;

namespace FirstFloor.XamlSpy.Services.Proxy
{
    public class PropertyValueUpdatedEventArgs : EventArgs
    {
        #region Private Fields

        private ObjectIdentifier _id;
        private string _propertyName;
        private string _propertyValue;

        #endregion

        #region Public

        /// <summary>
        /// Values are set once here through private setters and cannot be changed afterwards; null
        /// is not checked for any argument.
        /// </summary>
        public PropertyValueUpdatedEventArgs(ObjectIdentifier id, string propertyName, string propertyValue)
        {
            Id = id;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public ObjectIdentifier Id
        {
            get { return _id; }
            private set { _id = value; }
        }

        public string PropertyName
        {
            get { return _propertyName; }
            private set { _propertyName = value; }
        }

        public string PropertyValue
        {
            get { return _propertyValue; }
            private set { _propertyValue = value; }
        }

        #endregion
    }
}
