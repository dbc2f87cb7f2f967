/*
 * Presents a Style as pseudo-properties: BasedOn, TargetType, its x:Key found in the application
 * resources, and one bracketed entry per Setter, named after the matching property of the target
 * type. GetNonDefaultPropertyValues yields these, GetPropertyValue reads one back by name, and
 * writing is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Markup;

namespace FirstFloor.XamlSpy.ComponentModel
{
	internal class StylePropertyAdapter : PropertyAdapterBase
	{
		/// <summary>
		/// Throws ArgumentException for null or non-Style input.
		/// </summary>
		private Style ToStyle(object o)
		{
			Style style = o as Style;
			if (style == null)
				throw new ArgumentException("Object is not a valid Style", "o");
			return style;
		}

		/// <summary>
		/// Checks the dictionary's own entries before its merged dictionaries, recursing
		/// depth-first; the first key whose value is the same Style instance, compared by
		/// reference, wins, and null means none was found.
		/// </summary>
		private string GetStyleKey(ResourceDictionary resources, Style style)
		{
			foreach (KeyValuePair<object, object> entry in resources)
			{
				if (entry.Value == style)
					return entry.Key.ToString();
			}

			foreach (ResourceDictionary childDictionary in resources.MergedDictionaries)
			{
				string key = GetStyleKey(childDictionary, style);
				if (key != null)
					return key;
			}

			return null;
		}

		public override IEnumerable<PropertyValue> GetNonDefaultPropertyValues(ObjectIdentifier ownerId, object o, bool includeAttached)
		{
			Style style = ToStyle(o);

			// BasedOn
			if (style.BasedOn != null)
			{
				yield return new PropertyValue
				{
					PropertyName = "BasedOn",
					Value = CreateObjectInfo(typeof(Style), ownerId, "BasedOn")
				};
			}

			// TargetType
			if (style.TargetType != null)
			{
				yield return new PropertyValue
				{
					PropertyName = "TargetType",
					Value = style.TargetType.FullName
				};
			}

			// x:Key
			string styleKey = GetStyleKey(Application.Current.Resources, style);
			// Only Application.Current.Resources and its merged dictionaries are searched, so a
			// style keyed in page or element resources reports no x:Key.
			if (styleKey != null)
			{
				yield return new PropertyValue
				{
					PropertyName = "x:Key",
					Value = styleKey
				};
			}

			// Setters
			TypeDefinition styleTargetTypeDefinition = TypeDefinition.GetTypeDefinition(style.TargetType);
			// Only plain Setter items are considered, matched by DependencyProperty identity;
			// setters with no matching property are skipped, and a Background setter is listed as
			// "[Background]".
			foreach (Setter setter in style.Setters.OfType<Setter>())
			{
				string propertyKey = styleTargetTypeDefinition.Properties.Where(property => property.DependencyProperty == setter.Property).Select(property => property.PropertyName).FirstOrDefault();
				if (propertyKey != null)
				{
					propertyKey = string.Format(CultureInfo.InvariantCulture, "[{0}]", propertyKey);
					PropertyValue propertyValue;
					if (TryCreateNonDefaultPropertyValue(ownerId, propertyKey, setter.Value, null, false, out propertyValue))
						yield return propertyValue;
				}
			}
		}

		/// <summary>
		/// TargetType comes back as its full name rather than as a Type.
		/// </summary>
		public override object GetPropertyValue(object o, string propertyName)
		{
			Style style = ToStyle(o);

			if (propertyName == "BasedOn")
				return style.BasedOn;

			if (propertyName == "TargetType")
				return style.TargetType != null ? style.TargetType.FullName : null;

			if (propertyName == "x:Key")
				return GetStyleKey(Application.Current.Resources, style);

			TypeDefinition typeDefinition = TypeDefinition.GetTypeDefinition(style.TargetType);

			// Find dependency property for setter (propertyName is actually the setter name)
			string actualPropertyName;
			if (!TryParseMemberKey(propertyName, out actualPropertyName))
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid setter name '{0}'", propertyName));

			// The name is resolved to a DependencyProperty on the target type and then to its
			// setter; a missing property or setter throws ArgumentException, and among duplicate
			// setters the first wins.
			DependencyProperty dependencyProperty = typeDefinition.Properties.Where(property => property.PropertyName == actualPropertyName).Select(property => property.DependencyProperty).FirstOrDefault();
			if (dependencyProperty == null)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find dependency property associated with setter '{0}'", propertyName));

			// Find setter value
			Setter setter = style.Setters.OfType<Setter>().Where(s => s.Property == dependencyProperty).FirstOrDefault();
			if (setter == null)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find style setter associated with property '{0}'", propertyName));

			return setter.Value;
		}

		/// <summary>
		/// Styles are read-only here: every call throws NotSupportedException.
		/// </summary>
		public override void SetPropertyValue(object o, string propertyName, string value)
		{
			throw new NotSupportedException();
		}
	}
}
