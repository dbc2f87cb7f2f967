/*
 * Extension helpers for walking a resource dictionary tree. AllInfos does a depth-first walk over
 * inline merged and theme children, using an explicit stack. Ancestors and AncestorsAndSelf follow
 * Parent links upward. Search filters resources from one dictionary, or from the whole tree,
 * against the query term.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Xaml {
	/// <summary>
	/// Provides helper methods for XamlResourceDictionary instances.
	/// </summary>
	public static class XamlResourceDictionaryExtensions {
		private static IEnumerable<XamlResourceDictionary> AllInfos(this XamlResourceDictionary dict) {
			if (dict == null) throw new ArgumentNullException("window");

			var stack = new Stack<XamlResourceDictionary>();
			stack.Push(dict);

			while (stack.Count > 0) {
				var current = stack.Pop();
				yield return current;

				// Theme children are pushed before merged ones, each group in reverse. Popping
				// therefore visits each merged child and its subtree first, in document order, and
				// then the theme children. Only inline dictionaries are walked, since Source
				// references carry no parsed content.
				foreach (XamlResourceDictionary theme in current.ThemeDictionaries.OfType<XamlResourceDictionary>().Reverse()) {
					stack.Push(theme);
				}

				foreach (XamlResourceDictionary mergedDict in current.MergedDictionaries.OfType<XamlResourceDictionary>().Reverse()) {
					stack.Push(mergedDict);
				}
			}
		}

		/// <summary>
		/// Gets all recursive parent dictionaries.
		/// </summary>
		public static IEnumerable<XamlResourceDictionary> Ancestors(this XamlResourceDictionary dict) {
			var infos = dict;
			while (infos.Parent != null) {
				yield return infos.Parent;
				infos = infos.Parent;
			}
		}

		/// <summary>
		/// Gets all recursive parent dictionaries including this dictionary.
		/// </summary>
		public static IEnumerable<XamlResourceDictionary> AncestorsAndSelf(this XamlResourceDictionary dict) {
			var infos = dict;
			yield return infos;

			while (infos.Parent != null) {
				yield return infos.Parent;
				infos = infos.Parent;
			}
		}

		/// <summary>
		/// Performs a search on the dictionary and its metadata.
		/// </summary>
		public static XamlResource[] Search(this XamlResourceDictionary dict, SearchQuery query, bool deep) {
			// Case-insensitive substring match; a null value matches only a null term.
			bool Contains(string s, string r) {
				if (s == null) return r == null;

				return s.IndexOf(r, StringComparison.OrdinalIgnoreCase) != -1;
			}

			// Exact, case-sensitive match, used for a style's target type; a null value matches
			// only a null term.
			bool Equals(string s, string r) {
				if (s == null) return r == null;

				return s.Equals(r, StringComparison.Ordinal);
			}

			// When deep is set, the resources of every inline dictionary reached by AllInfos are
			// included, in traversal order, before MaxResults is applied.
			var resources = (deep ? dict.AllInfos().SelectMany(s => s.Resources) : dict.Resources);
			var sterm = query.SearchTerm;
			return
				resources
					.Select(s => new { Res = s, StyleRes = s as XamlStyleResource })
					.Where(res =>
						Contains(res.Res.ElementName, sterm) || Contains(res.Res.Type.Name, sterm) || Contains(res.Res.Type.Namespace, sterm) ||
						(res.StyleRes != null && (
							Equals(res.StyleRes.TargetType.Name, sterm) ||
							Equals(res.StyleRes.TargetType.Namespace, sterm)
							)
						))
					.Select(s => s.Res)
					.Take(query.MaxResults)
					.ToArray();
		}
	}
}
