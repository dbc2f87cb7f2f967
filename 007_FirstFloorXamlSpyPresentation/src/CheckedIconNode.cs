using System.Linq;
using System.Windows;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Xaml;

namespace FirstFloor.XamlSpy.Presentation {
	/// <summary>
	/// Checked icon node support.
	/// </summary>
	public abstract class CheckedIconNode : IconNode {
		/// <summary>
		/// When cascading is on, checking a node sets the same state on its loaded children, and it
		/// goes on down from there.
		/// </summary>
		bool isChecked;
		bool cascadeIsChecked = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckedIconNode"/> class.
		/// </summary>
		/// <param name="owner">The view model.</param>
		/// <param name="cascadeIsChecked">Cascades the 'Is Checked'-property selection to one level of children.</param>
		protected CheckedIconNode(IHierarchicalViewModel owner, bool cascadeIsChecked = true)
			: base(owner) {
			this.cascadeIsChecked = cascadeIsChecked;
		}

		/// <summary>
		/// Gets or sets whether the node is checked.
		/// </summary>
		/// <value><c>true</c> if checked; otherwise, <c>false</c>.</value>
		public bool IsChecked {
			get {
				return isChecked;
			}

			set {
				// The equality guard stops the cascade once a child already holds the value, so
				// repeated sets do not notify again.
				if (isChecked != value) {
					isChecked = value;
					this.OnPropertyChanged("IsChecked");
				}
			}
		}

		/// <summary>
		/// Handles property changes.
		/// </summary>
		/// <param name="propertyName">Property name of the changed property.</param>
		protected override void OnPropertyChanged(string propertyName) {
			base.OnPropertyChanged(propertyName);
			if (propertyName == "IsChecked" && this.cascadeIsChecked) {
				// Only children that are already loaded take part; the GetNodes result is
				// null-checked before use.
				var nodes = this.GetNodes();
				if (nodes != null) {
					// Each child's setter raises its own change, so the state spreads to every
					// CheckedIconNode below as far as cascading is enabled.
					foreach (var node in nodes.OfType<CheckedIconNode>()) {
						node.IsChecked = this.IsChecked;
					}
				}
			}
		}
	}
}
