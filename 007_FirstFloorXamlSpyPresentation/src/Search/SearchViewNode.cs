/*
 * Forms the common base for search result groups, holding the result cap and the count from the
 * latest load. Subclasses set ResultCount to null before searching and to the hit total
 * afterwards. ResultDescription and the exposed properties derive from these two values.
 */
using System.Globalization;
using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy.ComponentModel;

namespace FirstFloor.XamlSpy.Presentation.Search {
	public abstract class SearchViewNode : IconNode {
		int maxResultCount;
		int? resultCount;

		public SearchViewNode(IHierarchicalViewModel owner) : base(owner) {
			// The default cap is 100, and subclasses search for one more than this to detect
			// truncation.
			MaxResultCount = 100;
		}

		public int MaxResultCount {
			get { return maxResultCount; }
			protected set { maxResultCount = value; }
		}

		public override string LoadingNodesMessage {
			get { return S.PleaseWait; }
		}

		public int? ResultCount {
			get { return resultCount; }
			// The description and text foreground depend on the count, so each change also raises
			// notifications for them. Setting the same value again raises nothing.
			protected set {
				if (resultCount != value) {
					resultCount = value;
					OnPropertyChanged(S.PropertyResultCount);
					OnPropertyChanged(S.PropertyResultDescription);
					OnPropertyChanged(S.PropertyTextForeground);
				}
			}
		}

		/// <summary>
		/// Null while loading. With a cap of 100, a count of 101 reports the cap through
		/// S.ResultsFound, a count of 5 is formatted as a quantity, and 0 reports no results.
		/// </summary>
		public string ResultDescription {
			get {
				if (!ResultCount.HasValue)
					return null;
				if (ResultCount > MaxResultCount)
					return string.Format(CultureInfo.InvariantCulture, S.ResultsFound, MaxResultCount);
				if (ResultCount > 0)
					return TextFormatter.FormatQuantity(ResultCount.Value, S.ResultSingular);
				return S.NoResultsFound;
			}
		}

		private static readonly PropertyDefinition ResultDescriptionProperty = PropertyDefinition.Create(S.PropertyResultDescriptionName, null, S.PropertyResultDescriptionName, null, S.PropertyResultDescriptionDescription, null, true, false, true, null, null, null, null);
		private static readonly PropertyDefinition MaxResultCountProperty = PropertyDefinition.Create(S.PropertyMaxResultCount, null, S.PropertyResultDescriptionName, null, S.PropertyMaxResultCountDescription, null, true, false, true, null, null, null, null);

		/// <summary>
		/// Adds the result description and the cap to the base property list. Both values are read
		/// once, at the moment of loading.
		/// </summary>
		protected override PropertyCollection LoadProperties() {
			var result = base.LoadProperties();
			result.AddProperty(ResultDescriptionProperty, ResultDescription);
			result.AddProperty(MaxResultCountProperty, MaxResultCount);
			return result;
		}
	}
}
