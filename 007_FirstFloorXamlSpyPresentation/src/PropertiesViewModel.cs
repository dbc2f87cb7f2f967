/*
 * Wraps a property collection for display, either given directly or built from an exception so
 * that a load failure shows as a single property holding the error message in place of the node's
 * own properties.
 */
using System;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation {
    public class PropertiesViewModel : NodeDataViewModelBase {
        
        public PropertiesViewModel(PropertyCollection collection) {
            Collection = collection;
        }

        /// <summary>
        /// A null error is rejected, since the message is derived from it and Error would otherwise
        /// stay unset.
        /// </summary>
        public PropertiesViewModel(Exception error) {
            if (error == null) {
                throw new ArgumentNullException(nameof(error));
            }
            Error = error;
            
            Collection = new PropertyCollection(null);
            Collection.AddProperty(ErrorProperty, ExceptionHelper.GetErrorMessage(error));
        }

        private static readonly PropertyDefinition ErrorProperty = PropertyDefinition.Create("Error", null, "Error", null, "Load error", null, true, false, true, null, null, null, null);

        private PropertyCollection _Collection;
        public PropertyCollection Collection {
            get { return _Collection; }
            private set { _Collection = value; }
        }
        
    }

}
