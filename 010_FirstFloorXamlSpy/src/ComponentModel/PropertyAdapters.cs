using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.ComponentModel {
    /// <summary>
    /// Provides easy access to property adapters.
    /// </summary>
    internal static class PropertyAdapters {
        public static readonly CollectionPropertyAdapter CollectionAdapter = new CollectionPropertyAdapter();
        public static readonly DictionaryPropertyAdapter DictionaryAdapter = new DictionaryPropertyAdapter();
        public static readonly ObjectPropertyAdapter ObjectAdapter = new ObjectPropertyAdapter();
        public static readonly StylePropertyAdapter StyleAdapter = new StylePropertyAdapter();

        /// <summary>
        /// Gets the adapter which should be used for the specified property value.
        /// </summary>
        /// <param name="o">A non-null instance of the property value to access.</param>
        public static IPropertyAdapter GetPropertyAdapter(object o) {
            // Callers must pass a non-null value, since the adapter is chosen by its runtime type.
            if (o == null) {
                throw new ArgumentNullException("o");
            }

            // Styles are a special property value, since they're often nested
            // inside resource dictionaries.
            if (o is Style) {
                // Styles are checked first so they never fall through to the collection adapter
                // even when enumerable.
                return StyleAdapter;
            }

            // Being enumerable is not enough; the type definition must also classify it as a
            // collection.
            if (o is System.Collections.IEnumerable) {
                var typeDef = TypeDefinition.GetTypeDefinition(o.GetType());
                if (typeDef.CollectionType != CollectionType.None) {
                    return CollectionAdapter;
                }
            }
            return ObjectAdapter;
        }

        public static CollectionType GetCollectionType(TypeDefinition typeDef) {
            if (typeDef == null) {
                throw new ArgumentNullException("typeDef");
            }

            // a strongly typed IList
            if (typeDef.TypeInfo.ImplementedInterfaces
                .Select(t => new { t, typeInfo = t.GetTypeInfo() })
                .Where(a => a.typeInfo.IsGenericType && a.typeInfo.GetGenericTypeDefinition() == typeof(IList<>))
                .Select(a => a.t)
                .Any()) {
                    return CollectionType.EditableCollection;
            } 

            // a strongly typed ICollection
            if (typeDef.TypeInfo.ImplementedInterfaces
                .Select(t => new { t, typeInfo = t.GetTypeInfo() })
                .Where(a => a.typeInfo.IsGenericType && a.typeInfo.GetGenericTypeDefinition() == typeof(ICollection<>))
                .Select(a => a.t)
                .Any()) {
                    return CollectionType.ReadOnlyCollection;
            }
       
            // Styles are treated as read-only collections
            if(typeof(Style).IsAssignableFrom(typeDef)) {
                return CollectionType.ReadOnlyCollection;
            }

            return CollectionType.None;
        }
    }
}
