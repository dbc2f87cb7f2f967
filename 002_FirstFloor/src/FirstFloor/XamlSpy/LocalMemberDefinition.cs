namespace FirstFloor.XamlSpy
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using FirstFloor.XamlSpy.Services;

    /// <summary>
    /// Describes a member of a type of the inspected application: a CLR property (with the
    /// dependency property behind it, if any), an attached property such as Grid.Row, or a named
    /// value that a member service computes.
    /// </summary>
    public class LocalMemberDefinition
    {
        private const string PropertySuffix = "Property";

        private _PrimitiveValue defaultValue;
        private bool defaultValueResolved;

        private LocalMemberDefinition()
        {
        }

        public string MemberName { get; private set; }

        public string Category { get; private set; }

        public string Description { get; private set; }

        public LocalTypeDefinition DeclaringTypeDefinition { get; private set; }

        public LocalTypeDefinition MemberTypeDefinition { get; private set; }

        /// <summary>
        /// Gets the type of the objects an attached member applies to; null for other members.
        /// </summary>
        public LocalTypeDefinition AttachedTargetTypeDefinition { get; private set; }

        public PropertyInfo PropertyInfo { get; private set; }

        public DependencyProperty DependencyProperty { get; private set; }

        public MethodInfo Getter { get; private set; }

        public MethodInfo Setter { get; private set; }

        public bool IsAttached { get; private set; }

        public bool IsHidden { get; private set; }

        public bool IsReadOnly { get; private set; }

        public bool HasDefaultValue
        {
            get { return this.DefaultValueSerialized != null; }
        }

        /// <summary>
        /// Gets the default value of the dependency property for the declaring type, in text form;
        /// null when there is none or it has no text form.
        /// </summary>
        public _PrimitiveValue DefaultValueSerialized
        {
            get
            {
                if (!this.defaultValueResolved)
                {
                    this.defaultValueResolved = true;
                    var metadata = this.IsAttached ? null : this.DeclaringTypeDefinition.GetMetadata(this);
                    if (metadata != null && metadata.DefaultValue != null && metadata.DefaultValue != DependencyProperty.UnsetValue)
                        ServiceProvider.GetService<ConverterService>().TryConvertToPrimitiveValue(metadata.DefaultValue, out this.defaultValue);
                }
                return this.defaultValue;
            }
        }

        public _MemberDefinition Serialize()
        {
            return new _MemberDefinition
            {
                MemberName = this.MemberName,
                MemberTypeId = this.MemberTypeDefinition.Id,
                DisplayName = this.MemberName,
                Category = this.Category,
                Description = this.Description,
                DeclaringTypeId = this.DeclaringTypeDefinition.Id,
                IsReadOnly = this.IsReadOnly,
                IsAttached = this.IsAttached,
                DefaultValue = this.DefaultValueSerialized
            };
        }

        public override string ToString()
        {
            return this.MemberName;
        }

        /// <summary>
        /// Creates the definition of a CLR property; the dependency property is the public static
        /// field named after it with the Property suffix.
        /// </summary>
        public static LocalMemberDefinition CreateMemberDefinition(PropertyInfo propertyInfo, bool isHidden)
        {
            if (propertyInfo == null)
                throw new ArgumentNullException("propertyInfo");

            var field = propertyInfo.DeclaringType.GetField(propertyInfo.Name + PropertySuffix, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            var dp = field != null && field.FieldType == typeof(DependencyProperty) ? (DependencyProperty)field.GetValue(null) : null;
            var category = (CategoryAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(CategoryAttribute));
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(DescriptionAttribute));

            return new LocalMemberDefinition
            {
                MemberName = propertyInfo.Name,
                Category = category != null ? category.Category : null,
                Description = description != null ? description.Description : null,
                DeclaringTypeDefinition = propertyInfo.DeclaringType.GetTypeDefinition(),
                MemberTypeDefinition = propertyInfo.PropertyType.GetTypeDefinition(),
                PropertyInfo = propertyInfo,
                DependencyProperty = dp,
                Getter = propertyInfo.GetGetMethod(),
                Setter = propertyInfo.GetSetMethod(),
                IsHidden = isHidden,
                IsReadOnly = propertyInfo.GetSetMethod() == null && (dp == null || dp.ReadOnly)
            };
        }

        /// <summary>
        /// Creates the definition of an attached property, e.g. Grid.Row from Grid.RowProperty;
        /// null when the owner has no static Get accessor for it (a plain dependency property).
        /// </summary>
        public static LocalMemberDefinition CreateAttachedMemberDefinition(FieldInfo field)
        {
            if (field == null)
                throw new ArgumentNullException("field");

            var name = field.Name;
            if (name.EndsWith(PropertySuffix, StringComparison.Ordinal))
                name = name.Substring(0, name.Length - PropertySuffix.Length);

            var getter = field.DeclaringType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Get" + name && m.GetParameters().Length == 1);
            if (getter == null)
                return null;
            var setter = field.DeclaringType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2);
            var dp = (DependencyProperty)field.GetValue(null);

            return new LocalMemberDefinition
            {
                MemberName = field.DeclaringType.Name + "." + name,
                DeclaringTypeDefinition = field.DeclaringType.GetTypeDefinition(),
                MemberTypeDefinition = getter.ReturnType.GetTypeDefinition(),
                AttachedTargetTypeDefinition = getter.GetParameters()[0].ParameterType.GetTypeDefinition(),
                DependencyProperty = dp,
                IsAttached = true,
                IsReadOnly = setter == null || dp.ReadOnly
            };
        }

        /// <summary>
        /// Creates the definition of a read-only value that a member service computes itself.
        /// </summary>
        public static LocalMemberDefinition CreateMemberDefinition(string memberName, LocalTypeDefinition memberTypeDef, LocalTypeDefinition declaringTypeDef)
        {
            if (memberName == null)
                throw new ArgumentNullException("memberName");

            return new LocalMemberDefinition
            {
                MemberName = memberName,
                MemberTypeDefinition = memberTypeDef,
                DeclaringTypeDefinition = declaringTypeDef,
                IsReadOnly = true
            };
        }
    }
}
