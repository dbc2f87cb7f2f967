/*
 * Creates new instances of a DependencyObject type, or of its instantiable subclasses, from a type
 * name. GetConverter scans the type's assembly to build the map from names to types, and it
 * returns null when no converter applies. Conversion goes one way only: names become new objects,
 * and objects never become text.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Converters.Windows
{
	internal class DependencyObjectConverter : Converter<DependencyObject>
	{
		private Dictionary<string, Type> types;

		/// <summary>
		/// Each type gets its short display name unless that name is already taken, in which case
		/// it gets its full name. So of two types that both show as "Widget", the first keeps the
		/// short name and the second is qualified.
		/// </summary>
		private DependencyObjectConverter (Type[] types)
		{
			this.types = new Dictionary<string, Type>();
			foreach (var type in types) {
				var name = type.GetDisplayName(false);
				if (this.types.ContainsKey(name))
					name = type.GetDisplayName(true);
				this.types[name] = type;
			}
		}

		public override IEnumerable<string> StandardValues {
			get {
				return types.Keys.OrderBy(key => key);
			}
		}

		public override bool StandardValuesExclusive {
			get {
				return false;
			}
		}

		public override bool CanConvertToString {
			get {
				return false;
			}
		}

		protected override string ToString (DependencyObject value, Settings settings)
		{
			throw new NotSupportedException();
		}

		protected override DependencyObject FromString (string value, Settings settings)
		{
			if (value == null)
				return null;

			Type type;
			if (types.TryGetValue(value, out type))
				return (DependencyObject)Activator.CreateInstance(type);

			throw CreateInvalidValueFormatException(value);
		}

		public static DependencyObjectConverter GetConverter (Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			// Only non-visual subtypes of DependencyObject qualify, and the base type itself does
			// not; null means no converter.
			if (type == typeof(DependencyObject))
				return null;
			if (typeof(Visual).IsAssignableFrom(type))
				return null;
			if (!typeof(DependencyObject).IsAssignableFrom(type))
				return null;

			var types = type.Assembly.GetExportedTypesEx()
				.Where(t => (t == type || t.IsSubclassOf(type)) && t.CanInstantiate())
				.ToArray();
			// Returns null rather than an empty converter when no type qualifies.
			return types.Length != 0 ? new DependencyObjectConverter(types.ToArray()) : null;
		}
	}
}
