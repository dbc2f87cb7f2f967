using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
	/// <summary>
	/// Extension methods for types.
	/// </summary>
	public static class TypeExtensions
	{
		#region Methods
		/// <summary>
		/// Properties of the specified type, but not including attached properties such as Grid.Column.
		/// </summary>
		public static IEnumerable<PropertyDefinition> Properties(this Type type, bool deep)
		{
			// Iterator method, so this null check only throws when the result is first enumerated,
			// not at the call.
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			// Non-public types yield nothing, and nested public types count as non-public because
			// IsPublic is false for them. The check runs lazily, on first enumeration.
			if (IsPublic(type))
			{
				var typeDefinition = TypeDefinition.GetTypeDefinition(type);
				var properties = deep ? typeDefinition.Properties : typeDefinition.DeclaredProperties;
				foreach (var property in properties)
				{
					if (property.IsAttached)
					{
						continue;
					}
					yield return property;
				}
			}
		}

		/// <summary>
		/// Attached properties declared by the specified type, such as Grid.Column; none for types
		/// declared in the same assembly as TypeExtensions.
		/// </summary>
		public static IEnumerable<PropertyDefinition> AttachedProperties(this Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			// Types from this tool's own assembly are excluded, so its own attached properties are
			// never listed.
			if (IsPublic(type) && type.GetTypeInfo().Assembly != typeof(TypeExtensions).GetTypeInfo().Assembly)
			{
				var typeDefinition = TypeDefinition.GetTypeDefinition(type);
				foreach (var property in typeDefinition.DeclaredProperties)
				{
					if (!property.IsAttached)
					{
						continue;
					}
					yield return property;
				}
			}
		}

		/// <summary>
		/// Returns the display name of a type.
		/// </summary>
		public static string DisplayName(this Type type)
		{
			var info = type.GetTypeInfo();
			// see if generic type
			var isGenericType = info.IsGenericType;
			var name = info.Name;
			if (isGenericType)
			{
				// format Foo<T,U> using C# formatting instead of CLR
				var index = name.IndexOf('`');
				if (index != -1)
				{
					StringBuilder builder = new StringBuilder();
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0}<", name.Substring(0, index));
					// An open generic definition has no type arguments, so List`1 becomes
					// "List<>".
					var genericTypeArguments = type.GenericTypeArguments;
					for (int i = 0; i < genericTypeArguments.Length; i++)
					{
						if (i > 0)
						{
							builder.Append(", ");
						}

						builder.Append(DisplayName(genericTypeArguments[i]));
					}

					builder.Append('>');
					name = builder.ToString();
				}
			}

			return name;
		}

		/// <summary>
		/// Attributes of the specified type.
		/// </summary>
		public static IEnumerable<T> Attributes<T>(this Type type, bool inherit)
			where T : Attribute
		{
			return type.GetTypeInfo().GetCustomAttributes(typeof(T), inherit).OfType<T>();
		}

		/// <summary>
		/// Returns the base type of a type or null.
		/// </summary>
		public static Type GetBaseType(this Type type)
		{
			return type.GetTypeInfo().BaseType;
		}

		/// <summary>
		/// Run-time equivalent to 'is'.
		/// </summary>
		public static bool IsAssignableFrom(this Type type, TypeDefinition typeDefinition)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			// A null typeDefinition is not checked, so it fails when TypeInfo is read.
			return type.GetTypeInfo().IsAssignableFrom(typeDefinition.TypeInfo);
		}

		/// <summary>
		/// Returns true if the type can be instantiated, e.g. is not abstract and has a default constructor.
		/// </summary>
		public static bool CanInstantiate(this Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			var info = type.GetTypeInfo();
			if (!info.IsAbstract)
			{
				// Takes the first declared parameterless instance constructor. A type
				// with only a private default constructor returns false.
				var constructor = info.DeclaredConstructors
				                      .FirstOrDefault(c => !c.IsStatic && !c.GetParameters().Any());
				return constructor != null && constructor.IsPublic;
			}

			return false;
		}

		/// <summary>
		/// Returns true if the type is public.
		/// </summary>
		static bool IsPublic(Type type)
		{
			return type.GetTypeInfo().IsPublic;
		}
		#endregion
	}
}
