using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using System.Globalization;
using System.Reflection;
using FirstFloor.XamlSpy.ComponentModel;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Elementary details about a type.
    /// </summary>
    public sealed class TypeDefinition
    {
		#region Fields
		private int typeId;
		private Type type;
		private Type underlyingNullableType;
		private TypeDefinition baseType;
		private PropertyDefinition[] declaredProperties;
		private TemplatePartAttribute[] templateParts;
		private TemplateVisualStateAttribute[] templateVisualStates;
		private string[] standardValues;
		private bool standardValuesExclusive;
	    private bool isReadOnly;
	    private CollectionType? collectionType;
		private TypeDefinition collectionMemberTypeDefinition;
		private TypeInfo typeInfo;
		#endregion

		#region Construction
		// prevent normal construction
		private TypeDefinition(Type type)
		{
			// Ids come from a static counter that starts at 1, so within one process each created
			// definition gets the next number and no id is reused. GetTypeDefinition(Type) is the
			// only caller, and it runs this once per cache key.
			this.type = type;
			this.typeId = baseTypeId++;
	        // Types without a converter stay read-only, and their standard values stay null.
	        this.isReadOnly = true;

			// find underlying type if type is nullable
			var info = type.GetTypeInfo();
			// For Nullable<T>, the converter lookup below uses T, so int? gets the same standard
			// values and editability as int. Type still reports the nullable type.
			if (info.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				this.underlyingNullableType = info.GenericTypeArguments[0];
				type = underlyingNullableType;
			}

			// check for converter
			IConverter converter;
			if (Converters.TryGetConverter(type, out converter))
			{
				this.isReadOnly = !converter.CanConvertFromString;
				this.standardValues = converter.StandardValues;
				this.standardValuesExclusive = converter.StandardValuesExclusive;
			}
		}
		#endregion

		#region Properties (public) 
		/// <summary>
		/// Provides access to additional information about the type.
		/// </summary>
	    public TypeInfo TypeInfo
	    {
		    get
		    {
			    return this.typeInfo ??
			           (this.typeInfo = type.GetTypeInfo());
		    }
	    }

		/// <summary>
		/// Unique ID, useful for serialization.
		/// </summary>
		public int TypeId
		{
			get
			{
				return this.typeId;
			}
		}

		/// <summary>
		/// Type.
		/// </summary>
		public Type Type
		{
			get
			{
				return this.type;
			}
		}

		/// <summary>
		/// Returns type's full name including namespace but without assembly.
		/// </summary>
		public string TypeFullName
		{
			get
			{
				// Nested types show no declaring type here, and a null Namespace gives a leading
				// ".".
				return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", this.type.Namespace, this.type.DisplayName());
			}
		}

		/// <summary>
		/// The type's base type (or null).
		/// </summary>
		public TypeDefinition BaseType
		{
			get
			{
				// A null base type is not cached, so for object and interfaces the BaseType of
				// TypeInfo is read again on each call.
				if (this.baseType == null && this.TypeInfo.BaseType != null)
				{
					this.baseType = GetTypeDefinition(this.TypeInfo.BaseType);
				}

				return this.baseType;
			}
		}

		/// <summary>
		/// Enumerates base types from instance to object.
		/// </summary>
		public IEnumerable<TypeDefinition> BaseTypes
		{
			get
			{
				for (var currentType = this.BaseType; currentType != null; currentType = currentType.BaseType)
				{
					yield return currentType;
				}
			}
		}

		/// <summary>
		/// Collection of properties of the current type (not including base classes).
		/// </summary>
		public IEnumerable<PropertyDefinition> DeclaredProperties
		{
			get
			{
				if (this.declaredProperties == null)
				{
					// Public properties and public static DependencyProperty fields are combined
					// with Union. Union drops only equal PropertyDefinition instances, so whether
					// a CLR property and its backing field collapse into one depends on how
					// PropertyDefinition defines equality.
					var all = TypeInfo.DeclaredProperties
						               .Where(property => (property.GetMethod != null && property.GetMethod.IsPublic)
							               || (property.SetMethod != null && property.SetMethod.IsPublic))
						               .Select(property => PropertyDefinition.Create(property))
						               .Union(this.TypeInfo.DeclaredFields
							               .Where(field => field.FieldType == typeof(DependencyProperty) &&
								                               field.IsStatic &&
							                     			 field.IsPublic)
							               .Select(field => PropertyDefinition.Create(field)));

					// PropertyDefinition.Create may return null for members it rejects, and those
					// are dropped before the array is cached.
					this.declaredProperties = all.Where(p => p != null)
												 .ToArray();
				}

				return this.declaredProperties;
			}
		}

		/// <summary>
		/// Enumerates the class's template parts.
		/// </summary>
		public IEnumerable<TemplatePartAttribute> TemplateParts
		{
			get
			{
				if (this.templateParts == null)
				{
					this.templateParts = this.type.Attributes<TemplatePartAttribute>(false)
					                         .ToArray();
				}

				return this.templateParts;
			}
		}
		
		/// <summary>
		/// Enumerates the class's visual states.
		/// </summary>
		public IEnumerable<TemplateVisualStateAttribute> TemplateVisualStates
		{
			get
			{
				if (this.templateVisualStates == null)
				{
					this.templateVisualStates = this.type.Attributes<TemplateVisualStateAttribute>(false)
					                                .ToArray();
				}

				return this.templateVisualStates;
			}
		}

		/// <summary>
		/// Enumerate all properties down to Object.
		/// </summary>
		public IEnumerable<PropertyDefinition> Properties
		{
			get
			{
				// Walks from this type up to object, so a property redeclared in a derived class
				// can appear once per level.
				for (TypeDefinition typeDefinition = this;
				     typeDefinition != null;
				     typeDefinition = typeDefinition.BaseType)
				{
					foreach (var property in typeDefinition.DeclaredProperties)
					{
						yield return property;
					}
				}
			}
		}

        /// <summary>
        /// Returns a list of standard values or null.
        /// </summary>
        public IEnumerable<string> StandardValues
        {
            get
            {
                return this.standardValues;
            }
        }

		/// <summary>
		/// If true, the user must limit itself to the standard values.
		/// </summary>
		public bool StandardValuesExclusive
		{
			get
			{
				return this.standardValuesExclusive;
			}
		}

        /// <summary>
        /// Returns true if there is no converter associated with this type or the converter cannot convert from a string.
        /// </summary>
		public bool IsReadOnly
        {
            get
            {
				return this.isReadOnly;
            }
        }

	    /// <summary>
		/// True if the type is nullable.
		/// </summary>
		public bool IsNullable
		{
			get
			{
				return this.underlyingNullableType != null;
			}
		}

		/// <summary>
		/// Returns the underlying type of a nullable, or null if the type is not nullable.
		/// </summary>
		public Type UnderlyingNullableType
		{
			get
			{
				return this.underlyingNullableType;
			}
		}

		/// <summary>
		/// Returns true if the type is a dependency object.
		/// </summary>
		public bool IsDependencyObject
		{
			get
			{
				return typeof(DependencyObject).IsAssignableFrom(this);
			}
		}

	    public CollectionType CollectionType
	    {
		    get
		    {
			    // The result is computed lazily and then cached in the nullable field, so any
			    // value, including the first enum member, is computed only once.
			    if (!this.collectionType.HasValue)
			    {
				    this.collectionType = PropertyAdapters.GetCollectionType(this);
			    }

			    return this.collectionType.Value;
		    }
	    }

		/// <summary>
		/// Returns the type if this definition is a collection and its value is known - otherwise null.
		/// </summary>
		public TypeDefinition CollectionMemberTypeDefinition
		{
            get
            {
                // find static declaration of IList<T> interface implementations otherwise we cannot instantiate
                if (this.collectionMemberTypeDefinition == null && this.CollectionType == CollectionType.EditableCollection)
                {
                    // This reads the typeInfo field and not the TypeInfo property. It depends on
                    // CollectionType having already filled that field, because
                    // PropertyAdapters.GetCollectionType goes through IsAssignableFrom, which
                    // reads TypeInfo.
                    var interfaceTypeArgument = this.typeInfo.ImplementedInterfaces
                                                    .Select(t => new { type = t, typeInfo = t.GetTypeInfo() })
                                                    .Where(a => a.typeInfo.IsGenericType && a.typeInfo.GetGenericTypeDefinition() == typeof(IList<>))
                                                    .Select(a => a.typeInfo.GenericTypeArguments[0])
                                                    .FirstOrDefault();

                    // use the type argument of the first IList<T> found
                    if (interfaceTypeArgument != null)
                    {
                        this.collectionMemberTypeDefinition = GetTypeDefinition(interfaceTypeArgument);
                    }
                }

                return this.collectionMemberTypeDefinition;
            }
		}
		#endregion

		#region Methods
		public sealed override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, @"FullTypeName = ""{0}""", this.TypeFullName);
		}
		#endregion

		#region Statics
		/// <summary>
		/// Determines type definition from a type object.
		/// </summary>
		public static TypeDefinition GetTypeDefinition(Type type)
		{
			// we need some kind of unique ID - just use type's name so we don't pull types we are not using just to specify the full type name
			var typeName = type.GetTypeInfo().FullName ?? String.Format(CultureInfo.InvariantCulture, "{0}.{1}", type.Namespace, type.Name);

			TypeDefinition definition;
			// The dictionaries have no locking, so calls from more than one thread can race on
			// both maps and on the id counter.
			if (!typeCache.TryGetValue(typeName, out definition))
			{
				// need to create it
				definition = new TypeDefinition(type);
				typeCache[typeName] = definition;
				idTypeMap[definition.TypeId] = definition;
			}

			return definition;
		}
		#endregion

		#region Types
		private static Dictionary<string, TypeDefinition> typeCache = new Dictionary<string, TypeDefinition>();
		private static Dictionary<int, TypeDefinition> idTypeMap = new Dictionary<int, TypeDefinition>();
		private static int baseTypeId = 1;

		#endregion

		/// <summary>
		/// Resolves only ids handed out by GetTypeDefinition(Type) in this process, and throws for
		/// any other id.
		/// </summary>
		public static TypeDefinition GetTypeDefinition(int typeId)
		{
			TypeDefinition definition;
			if (!idTypeMap.TryGetValue(typeId, out definition))
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Type id {0} does not exist", typeId));
			}

			return definition;
		}
	}
}
