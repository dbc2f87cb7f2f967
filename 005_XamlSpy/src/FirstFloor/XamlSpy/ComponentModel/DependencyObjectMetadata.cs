using System;
using System.ComponentModel;
using System.Reflection;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// What the types of the inspected app declare about their properties, where those types can
    /// be loaded here (the WPF types of a WPF app).
    /// </summary>
    public static class DependencyObjectMetadata
    {
        /// <summary>
        /// The category the property declares (CategoryAttribute), or null where the type can't be
        /// loaded or the property declares none.
        /// </summary>
        public static string GetCategory(TypeDefinitionInfo owner, string propertyName)
        {
            if (owner == null || owner.AssemblyFullName == null || propertyName == null)
            {
                return null;
            }

            var type = Type.GetType(owner.FullTypeName + ", " + owner.AssemblyFullName, false);
            var property = type == null ? null : type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            var category = property == null ? null : property.GetCustomAttribute<CategoryAttribute>();
            return category == null ? null : category.Category;
        }
    }
}
