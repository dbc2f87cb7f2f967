using System;
using System.Collections.Generic;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Reflection;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Xaml {
	/// <summary>
	/// Represents the source details for a xaml resource dictionary.
	/// </summary>
	public class XamlResourceDictionarySource {
		private string source;
		private AssemblyInfo assembly;
		private LocalPath localFilePath;

		/// <summary>
		/// The source must not be null, because EndsWith is called on it.
		/// </summary>
		internal XamlResourceDictionarySource(string source, AssemblyInfo assembly, LocalPath localFilePath) {
			// The compiled generic theme name is mapped back to its XAML name. For example,
			// "themes/generic.baml" loses ".baml" (5 characters) and becomes
			// "themes/generic.xaml".
			if (source.EndsWith("themes/generic.baml", StringComparison.OrdinalIgnoreCase)) {
				source = source.Substring(0, source.Length - 5) + ".xaml";
			}
			else if (source.EndsWith("themes/generic.bamls", StringComparison.OrdinalIgnoreCase)) {
				source = source.Substring(0, source.Length - 6) + ".xaml";
			}

			this.Source = source;
			this.Assembly = assembly;
			this.LocalFilePath = localFilePath;
		}

		/// <summary>
		/// Gets source information for the dictionary.
		/// </summary>
		public string Source {
			get { return this.source; }
			private set { this.source = value; }
		}

		/// <summary>
		/// Gets the resource dictionary assembly.
		/// </summary>
		public AssemblyInfo Assembly {
			get { return this.assembly; }
			private set { this.assembly = value; }
		}

		/// <summary>
		/// Gets the local file path of the dictionary.
		/// </summary>
		public LocalPath LocalFilePath {
			get { return this.localFilePath; }
			private set { this.localFilePath = value; }
		}
		/// <summary>
		/// Gets whether the source object matches this dictionary's source.
		/// </summary>
		public bool IsSourceMatch(string source) {
			// A null source never matches. The comparison ignores case.
			if (source != null) {
				foreach (var key in this.EnumerateKeys()) {
					if (String.Equals(key, source, StringComparison.OrdinalIgnoreCase)) {
						return true;
					}
				}
			}

			return false;
		}

		private IEnumerable<string> EnumerateKeys() {
			yield return this.Source;

			if (this.Assembly != null) {
				yield return TextFormatter.Format("/{0};component/{1}", this.Assembly.Name, this.Source);
				yield return TextFormatter.Format("pack://application:,,,/{0};component/{1}", this.Assembly.Name, this.Source);
			}
		}
	}
}
