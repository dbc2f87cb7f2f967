using System;

namespace FirstFloor.XamlSpy.Xaml {
	/// <summary>
	/// Represents a XAML resource file.
	/// </summary>
	public class XamlResourceDictionaryReference {
		private XamlResourceDictionarySource source;
		private XamlResourceDictionaryType type;
		private XamlResourceDictionary parent;
		private string key;

		/// <summary>
		/// Source is required. Parent and key may be null for a root dictionary.
		/// </summary>
		internal XamlResourceDictionaryReference(XamlResourceDictionarySource source, XamlResourceDictionaryType type, XamlResourceDictionary parent, string key) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}

			this.Source = source;
			this.Parent = parent;
			this.Type = type;
			this.Key = key;
		}

		/// <summary>
		/// Gets source information for the dictionary.
		/// </summary>
		public XamlResourceDictionarySource Source {
			get { return this.source; }
			private set { this.source = value; }
		}

		/// <summary>
		/// Gets the type of resource dictionary.
		/// </summary>
		public XamlResourceDictionaryType Type {
			get { return this.type; }
			// Type is the only property that can change after construction.
			internal set { type = value; }
		}

		/// <summary>
		/// Gets the parent dictionary or null.
		/// </summary>
		public XamlResourceDictionary Parent {
			get { return this.parent; }
			private set { this.parent = value; }
		}

		/// <summary>
		/// Gets the dictionary key.
		/// </summary>
		public string Key {
			get { return this.key; }
			private set { this.key = value; }
		}

		/// <summary>
		/// Gets whether the resource dictionary is a theme resource dictionary.
		/// </summary>
		public bool IsThemeResourceDictionary {
			// A dictionary counts as a theme dictionary when it has a key. This matches
			// GetDictionaryReferences, which types keyed entries as Theme.
			get { return this.Key != null; }
		}
	}
}
