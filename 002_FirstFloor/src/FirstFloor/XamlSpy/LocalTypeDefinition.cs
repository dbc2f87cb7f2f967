namespace FirstFloor.XamlSpy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using FirstFloor.XamlSpy.Converters;
    using FirstFloor.XamlSpy.Services;
    using FirstFloor.XamlSpy.Services.Members;

    /// <summary>
    /// Provides metadata about a type.
    /// </summary>
    public class LocalTypeDefinition
    {
        /// <summary>
        /// Two process-wide caches plus an id counter. Each Type gets exactly one definition and
        /// one id. The caches are never cleared and are not synchronized.
        /// </summary>
        private static Dictionary<Type, LocalTypeDefinition> typeDefCache = new Dictionary<Type, LocalTypeDefinition>();
        private static Dictionary<int, LocalTypeDefinition> idTypeDefMap = new Dictionary<int, LocalTypeDefinition>();
        private static int typeIdSeed = 1;

        private string name;
        private string ns;
        private string fullName;
        private Type type;
        private Type underlyingType;
        private LocalTypeDefinition underlyingTypeDef;
        private LocalTypeDefinition baseTypeDef;
        private Dictionary<string, LocalMemberDefinition> declaredMemberDefs;
        private Dictionary<string, LocalMemberDefinition> memberDefs;

        private LocalTypeDefinition(Type type)
        {
            this.type = type;
            // Ids start at 1 and increase by one for each new definition. They are valid only
            // within this process, and the inspector resolves them through GetTypeDefinition(int).
            this.Id = typeIdSeed++;
            // The type starts as read-only. Visual types, the member service and converter
            // settings below may change this, and the last of them to run decides.
            this.IsReadOnly = true;
            
            // set fields
            this.IsDependencyObject = type.IsDependencyObject();
            if (type.IsNullable())
            {
                this.Features |= TypeDefinitionFeatures.IsNullable;
            }

            // visual elements are not read only
            if (type.IsVisual())
            {
                this.Features |= TypeDefinitionFeatures.IsVisual;
                this.ContentPropertyName = type.GetContentPropertyName();
                this.IsReadOnly = false;
            }
            else // non visual
            {
                IMemberService memberService = type.GetMemberService();
                if (memberService.IsDynamic)
                {
                    this.Features |= TypeDefinitionFeatures.IsDynamic;
                }
                // For non-visual types the member service sets read-only first.
                // ApplyConverterSettings may override it afterwards when a converter is found.
                this.IsReadOnly = memberService.IsReadOnly;

                // non-dynamic
                if (!memberService.IsDynamic)
                {
                    // For Nullable<T> the converter of T is used. The underlying type is also
                    // exposed through UnderlyingTypeDefinition.
                    this.underlyingType = Nullable.GetUnderlyingType(type);
                    ApplyConverterSettings(this.underlyingType ?? type);
                    return;
                }

                // dynamic non-readonly - use list member type
                if (!this.IsReadOnly)
                {
                    // A dynamic, editable type such as a list reports its element type as the
                    // underlying type. Converter settings still come from the list type itself.
                    this.underlyingType = type.GetUnderlyingListMemberType();
                    ApplyConverterSettings(type);
                }
            }
        }

        /// <summary>
        /// Applies converter related settings.
        /// </summary>
        private void ApplyConverterSettings(Type type)
        {
            IConverter converter;
            if (type != null && ServiceProvider.GetService<ConverterService>().TryGetConverter(type, out converter))
            {
                // A type counts as primitive only when its converter works in both directions, to
                // and from string.
                if (converter.CanConvertFromString && converter.CanConvertToString)
                {
                    this.Features |= TypeDefinitionFeatures.IsPrimitive;
                }
                // This replaces any earlier read-only decision. A type whose converter cannot
                // parse strings cannot be edited.
                this.IsReadOnly = !converter.CanConvertFromString;
                if (converter.StandardValues != null)
                {
                    this.StandardValues = converter.StandardValues.ToArray();
                    this.StandardValuesExclusive = converter.StandardValuesExclusive;
                }
            }
        }

        /// <summary>
        /// Gets unique identifier.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Gets type name.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.name == null)
                {
                    this.name = this.type.GetDisplayName(false);
                }
                return this.name;
            }
        }

        /// <summary>
        /// Gets full (normalized) type name.
        /// </summary>
        public string FullName
        {
            get
            {
                if (this.fullName == null)
                {
                    this.fullName = this.type.GetDisplayName(true);
                }
                return this.fullName;
            }
        }

        /// <summary>
        /// Gets namespace.
        /// </summary>
        public string Namespace
        {
            get
            {
                if (this.ns == null)
                {
                    this.ns = this.type.Namespace;
                }
                return this.ns;
            }
        }

        /// <summary>
        /// Gets assembly.
        /// </summary>
        public Assembly Assembly
        {
            get { return this.type.GetAssembly(); }
        }

        /// <summary>
        /// Gets type.
        /// </summary>
        public Type Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Gets base type definition.
        /// </summary>
        public LocalTypeDefinition BaseTypeDefinition
        {
            get
            {
                // The base definition is resolved on first access. For a type with no base type
                // this stays null and the lookup is repeated on every access.
                if (this.baseTypeDef == null)
                {
                    Type baseType = this.type.GetBaseType();
                    if (baseType != null)
                    {
                        this.baseTypeDef = baseType.GetTypeDefinition();
                    }
                }
                return this.baseTypeDef;
            }
        }

        /// <summary>
        /// Gets underlying type definition.
        /// </summary>
        public LocalTypeDefinition UnderlyingTypeDefinition
        {
            get
            {
                // The underlying definition is created on demand, which avoids creating
                // definitions recursively while the constructor is still running.
                if (this.underlyingTypeDef == null && this.underlyingType != null)
                {
                    this.underlyingTypeDef = GetTypeDefinition(this.underlyingType);
                }
                return this.underlyingTypeDef;
            }
        }

        /// <summary>
        /// Gets features supported by this type.
        /// </summary>
        public TypeDefinitionFeatures Features { get; private set; }

        /// <summary>
        /// Gets a value indicating whether instances of this type are read-only.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Gets a value indicating whether type is a dependency object.
        /// </summary>
        public bool IsDependencyObject { get; private set; }

        /// <summary>
        /// Gets values supported by this type, for editors that support completion.
        /// </summary>
        public string[] StandardValues { get; private set; }

        /// <summary>
        /// Gets a value indicating whether standard values are exclusive.
        /// </summary>
        public bool StandardValuesExclusive { get; private set; }

        /// <summary>
        /// Gets name of content property (i.e. property that will be serialized without its name in XAML)
        /// </summary>
        public string ContentPropertyName { get; private set; }

        /// <summary>
        /// Gets declared member definitions.
        /// </summary>
        public IEnumerable<LocalMemberDefinition> DeclaredMemberDefinitions
        {
            get { return this.DeclaredMemberDictionary.Values; }
        }

        /// <summary>
        /// Gets member definitions, including inherited members.
        /// </summary>
        public IEnumerable<LocalMemberDefinition> MemberDefinitions
        {
            get { return this.MemberDictionary.Values; }
        }

        /// <summary>
        /// Gets declared member definition with the specified name, or null if not found.
        /// </summary>
        /// <param name="memberName">Member name.</param>
        /// <returns>Declared member definition instance.</returns>
        public LocalMemberDefinition GetDeclaredMemberDefinition(string memberName)
        {
            LocalMemberDefinition definition;
            if (this.DeclaredMemberDictionary.TryGetValue(memberName, out definition))
            {
                return definition;
            }
            return null;
        }

        /// <summary>
        /// Gets member definition with the specified name, or null if not found.
        /// </summary>
        /// <param name="memberName">Member name.</param>
        /// <returns>Member definition instance.</returns>
        public LocalMemberDefinition GetMemberDefinition(string memberName)
        {
            LocalMemberDefinition definition;
            if (this.MemberDictionary.TryGetValue(memberName, out definition))
            {
                return definition;
            }
            return null;
        }

        /// <summary>
        /// Gets dictionary of declared member definitions.
        /// </summary>
        private Dictionary<string, LocalMemberDefinition> DeclaredMemberDictionary
        {
            get
            {
                if (this.declaredMemberDefs == null)
                {
                    IMemberService memberService = this.type.GetMemberService();
                    // ToDictionary throws if the member service returns two members with the same
                    // name.
                    this.declaredMemberDefs = memberService.GetDeclaredMemberDefinitions(this).ToDictionary(m => m.MemberName);
                }
                return this.declaredMemberDefs;
            }
        }

        /// <summary>
        /// Gets dictionary of member definitions, including inherited members.
        /// </summary>
        private Dictionary<string, LocalMemberDefinition> MemberDictionary
        {
            get
            {
                if (this.memberDefs == null)
                {
                    Dictionary<string, LocalMemberDefinition> dictionary = new Dictionary<string, LocalMemberDefinition>();
                    // The walk runs from this type toward the root, and the first name found is
                    // kept. A member declared on a derived type therefore hides a base member with
                    // the same name.
                    for (LocalTypeDefinition typeDef = this; typeDef != null; typeDef = typeDef.BaseTypeDefinition)
                    {
                        foreach (LocalMemberDefinition memberDef in typeDef.DeclaredMemberDefinitions)
                        {
                            if (!dictionary.ContainsKey(memberDef.MemberName))
                            {
                                dictionary.Add(memberDef.MemberName, memberDef);
                            }
                        }
                    }
                    this.memberDefs = dictionary;
                }
                return this.memberDefs;
            }
        }

        /// <summary>
        /// Returns property metadata for the specified member. Property metadata are not applicable
        /// if the member definition instance is not a member of this type definition, in which case
        /// InvalidOperationException is thrown. All attached members are considered members of this type
        /// definition instance.
        /// </summary>
        /// <param name="memberDef">Member definition instance whose metadata is being retrieved.</param>
        /// <returns>Property metadata, or null if not available.</returns>
        public PropertyMetadata GetMetadata(LocalMemberDefinition memberDef)
        {
            if (memberDef == null)
            {
                throw new ArgumentNullException("memberDef");
            }
            // This is a reference comparison against MemberDefinitions, so inherited members are
            // accepted. Attached members are always accepted.
            if (!memberDef.IsAttached && this.GetMemberDefinition(memberDef.MemberName) != memberDef)
            {
                throw new System.InvalidOperationException();
            }
            if (memberDef.DependencyProperty == null)
            {
                return null;
            }

            Type currentType = this.type;
            try
            {
                if (memberDef.IsAttached)
                {
                    currentType = memberDef.AttachedTargetTypeDefinition.Type;
                }
                if (!typeof(DependencyObject).IsAssignableFromEx(currentType))
                {
                    currentType = typeof(Grid);
                }
                return memberDef.DependencyProperty.GetMetadata(currentType);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns object as string (full type name).
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return this.FullName;
        }

        /// <summary>
        /// Gets a new or existing type definition for the specified type.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Type definition.</returns>
        public static LocalTypeDefinition GetTypeDefinition(Type type)
        {
            LocalTypeDefinition typeDef;
            if (!typeDefCache.TryGetValue(type, out typeDef))
            {
                // The definition is built before it is stored, so a constructor that asks for its
                // own type would create a second definition with a different id.
                typeDef = new LocalTypeDefinition(type);
                typeDefCache[type] = typeDef;
                idTypeDefMap[typeDef.Id] = typeDef;
            }
            return typeDef;
        }
        
        /// <summary>
        /// Gets existing type definition by id.
        /// </summary>
        /// <param name="typeId">Type id.</param>
        /// <returns>Type definition.</returns>
        public static LocalTypeDefinition GetTypeDefinition(int typeId)
        {
            LocalTypeDefinition typeDef;
            if (!idTypeDefMap.TryGetValue(typeId, out typeDef))
            {
                throw new InvalidOperationException(TextFormatter.Format("Type id {0} does not exist", typeId));
            }
            return typeDef;
        }
    }
}
