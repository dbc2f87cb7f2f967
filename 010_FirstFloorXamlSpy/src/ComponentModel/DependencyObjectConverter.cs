/*
 * Offers the instantiable DependencyObject types that share an assembly with a declared type as
 * named choices, and turns a chosen name into a new instance of that type. GetConverter collects
 * the declared type and its subclasses from that assembly and builds the name-to-type table.
 * Conversion runs one way only, from string to object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DependencyObjectConverter : IConverter
    {
        Dictionary<string, Type> types;

        DependencyObjectConverter(Type[] types)
        {
            this.types = new Dictionary<string, Type>();
            foreach (var type in types)
            {
                string name = type.DisplayName();
                // Example: if two types both display as Foo, the first keeps "Foo" and the second
                // is stored as "Ns.Foo"; a clash on that qualified name overwrites the earlier
                // entry.
                if (this.types.ContainsKey(name))
                {
                    name = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", type.Namespace, name);
                }
                
                this.types[name] = type;
            }
        }

        public string[] StandardValues
        {
            get
            {
                return types.Keys.OrderBy(key => key).ToArray();
            }
        }

        /// <summary>
        /// Not exclusive, yet a name missing from the table fails to convert.
        /// </summary>
        public bool StandardValuesExclusive
        {
            get { return false; }
        }

        /// <summary>
        /// False makes Converters.TryConvertToString skip this converter and continue with the base
        /// type.
        /// </summary>
        public bool CanConvertToString
        {
            get { return false; }
        }

        public bool CanConvertFromString
        {
            get { return true; }
        }

        public bool TryConvertToString(object value, out string result)
        {
            throw new NotSupportedException();
        }

        public virtual bool TryConvertFromString(string value, out object result)
        {
            Type type;
            // Exact key match with the dictionary's default string comparison, so case matters;
            // the instance is built with Activator.CreateInstance.
            if (types.TryGetValue(value, out type))
            {
                result = Activator.CreateInstance(type);
                return true;
            }

            result = null;
            return false;
        }

        public static DependencyObjectConverter GetConverter(Type baseType)
        {
            if (baseType == null)
            {
                throw new ArgumentNullException("baseType");
            }

            var baseTypeInfo = baseType.GetTypeInfo();

            // UIElement types get no converter, and neither do types outside the DependencyObject
            // hierarchy.
            if (typeof(UIElement).GetTypeInfo().IsAssignableFrom(baseTypeInfo))
            {
                return null;
            }

            if (!typeof(DependencyObject).GetTypeInfo().IsAssignableFrom(baseTypeInfo))
            {
                return null;
            }

            // Only the assembly that declares baseType is searched, so subclasses defined
            // elsewhere are not offered.
            var types = (from t in baseTypeInfo.Assembly.GetExportedTypesSafe()
                         where t == baseType || t.GetTypeInfo().IsSubclassOf(baseType)
                         where t.CanInstantiate()
                         select t).ToArray();

            if (types.Length > 0)
            {
                return new DependencyObjectConverter(types);
            }

            return null;
        }
    }
}
