using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Reflection helpers over <see cref="Type"/> used by the type definitions, member services and
    /// converters.
    /// </summary>
    internal static class TypeClassExtensions
    {
        /// <summary>
        /// Returns the name of the type as C# writes it, e.g. List&lt;String&gt;; the full name adds
        /// the namespace.
        /// </summary>
        public static string GetDisplayName(this Type type, bool fullName)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            var name = type.Name;
            if (type.IsGenericType)
            {
                var index = name.IndexOf('`');
                if (index != -1)
                    name = name.Substring(0, index);
                name += "<" + string.Join(", ", type.GetGenericArguments().Select(t => t.GetDisplayName(fullName))) + ">";
            }
            if (fullName && !type.IsGenericParameter && type.Namespace != null)
                name = type.Namespace + "." + name;
            return name;
        }

        public static Type GetBaseType(this Type type)
        {
            return type.BaseType;
        }

        public static Assembly GetAssembly(this Type type)
        {
            return type.Assembly;
        }

        public static bool IsAssignableFromEx(this Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }

        public static bool IsDependencyObject(this Type type)
        {
            return typeof(DependencyObject).IsAssignableFrom(type);
        }

        public static bool IsNullable(this Type type)
        {
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        public static bool IsVisual(this Type type)
        {
            return typeof(Visual).IsAssignableFrom(type) || typeof(Visual3D).IsAssignableFrom(type);
        }

        /// <summary>
        /// Returns the name given by the type's <see cref="ContentPropertyAttribute"/>, or null.
        /// </summary>
        public static string GetContentPropertyName(this Type type)
        {
            var attribute = (ContentPropertyAttribute)Attribute.GetCustomAttribute(type, typeof(ContentPropertyAttribute), true);
            return attribute != null ? attribute.Name : null;
        }

        /// <summary>
        /// Returns the item type of a list or collection, or object when the type names none.
        /// </summary>
        public static Type GetUnderlyingListMemberType(this Type type)
        {
            var listType = type.GetGenericInterfaceType(typeof(IList<>)) ?? type.GetGenericInterfaceType(typeof(ICollection<>)) ?? type.GetGenericInterfaceType(typeof(IEnumerable<>));
            return listType != null ? listType.GetGenericArguments()[0] : typeof(object);
        }

        public static bool ImplementsGenericInterface(this Type type, Type genericInterface)
        {
            return type.GetGenericInterfaceType(genericInterface) != null;
        }

        /// <summary>
        /// Returns the constructed form of the generic interface that the type is or implements,
        /// e.g. IDictionary&lt;string, object&gt; for IDictionary&lt;,&gt;; null if none.
        /// </summary>
        public static Type GetGenericInterfaceType(this Type type, Type genericInterface)
        {
            if (type.IsInterface && type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
                return type;
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface);
        }

        public static PropertyInfo GetPublicInstanceProperty(this Type type, string name, bool required)
        {
            return Required(type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == (name == "Item" ? 1 : 0)), type, name, required);
        }

        public static PropertyInfo GetPublicStaticProperty(this Type type, string name, bool required)
        {
            return Required(type.GetProperty(name, BindingFlags.Public | BindingFlags.Static), type, name, required);
        }

        public static MethodInfo GetPublicInstanceMethod(this Type type, string name, bool required)
        {
            return Required(type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == name), type, name, required);
        }

        public static IEnumerable<MethodInfo> GetDeclaredPublicInstanceMethods(this Type type)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName);
        }

        /// <summary>
        /// Returns whether instances can be made of the type with a public parameterless constructor.
        /// </summary>
        public static bool CanInstantiate(this Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>
        /// Reads the public static property of the given name, e.g. FontWeights.Bold for "bold".
        /// </summary>
        public static bool TryGetStaticPropertyValue<T>(this Type type, string name, out T value, StringComparison comparison)
        {
            var property = type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(p => typeof(T).IsAssignableFrom(p.PropertyType) && string.Equals(p.Name, name, comparison));
            value = property != null ? (T)property.GetValue(null, null) : default(T);
            return property != null;
        }

        /// <summary>
        /// Returns the names of the public static properties of the type whose values are of the
        /// given value type.
        /// </summary>
        public static IEnumerable<string> GetStaticPropertyNames(this Type type, Type valueType)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => valueType.IsAssignableFrom(p.PropertyType))
                .Select(p => p.Name);
        }

        /// <summary>
        /// Returns the name of the public static property whose value equals the given value, or null.
        /// </summary>
        public static string GetStaticPropertyName(this Type type, object value)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.GetIndexParameters().Length == 0 && Equals(p.GetValue(null, null), value))
                .Select(p => p.Name)
                .FirstOrDefault();
        }

        private static T Required<T>(T member, Type type, string name, bool required)
            where T : MemberInfo
        {
            if (member == null && required)
                throw new MissingMemberException(type.GetDisplayName(true), name);
            return member;
        }
    }
}
