/*
 * Turns three search flags into a predicate that takes a candidate value and a search term. The
 * regex flag takes priority, so matchWholeWord is ignored whenever useRegex is true. A whole-word
 * match means the entire value equals the term. For example, (false, true, false) gives
 * IsWholeWordMatchIgnoreCase, which matches "button" against "Button" but not "MyButton". Every
 * predicate returns false for a null value.
 */
using System;
using System.Text.RegularExpressions;

namespace FirstFloor.XamlSpy.Services.Tree {
	internal static class SearchMatchFunctions {
		static bool IsRegexMatch(string value, string searchTerm) {
			if (value == null)
				return false;
			
			// The term is used as a regex pattern, so it can match anywhere in the value unless
			// the pattern is anchored.
			return Regex.IsMatch(value, searchTerm);
		}

		static bool IsRegexMatchIgnoreCase(string value, string searchTerm) {
			if (value == null)
				return false;

			return Regex.IsMatch(value, searchTerm, RegexOptions.IgnoreCase);
		}

		static bool IsMatch(string value, string searchTerm) {
			if (value == null)
				return false;
			// This is an ordinal substring test, so an empty term matches any value that is not
			// null.
			return value.IndexOf(searchTerm, StringComparison.Ordinal) != -1;
		}

		static bool IsMatchIgnoreCase(string value, string searchTerm) {
			if (value == null)
				return false;
			return value.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) != -1;
		}

		static bool IsWholeWordMatch(string value, string searchTerm) {
			if (value == null)
				return false;
			return value.Equals(searchTerm, StringComparison.Ordinal);
		}

		static bool IsWholeWordMatchIgnoreCase(string value, string searchTerm) {
			if (value == null)
				return false;
			return value.Equals(searchTerm, StringComparison.OrdinalIgnoreCase);
		}

		public static Func<string, string, bool> GetMatchFunction(bool matchCase, bool matchWholeWord, bool useRegex) {
			if (useRegex) {
				if (matchCase)
					return IsRegexMatch;
				return IsRegexMatchIgnoreCase;
			}
			if (matchWholeWord) {
				if (matchCase)
					return IsWholeWordMatch;
				return IsWholeWordMatchIgnoreCase;
			}
			if (matchCase)
				return IsMatch;
			return IsMatchIgnoreCase;
		}
	}
}
