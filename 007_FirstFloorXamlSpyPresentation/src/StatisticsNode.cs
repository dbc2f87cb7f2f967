/*
 * Turns statistics items into display rows and appends a bold total row summing every quantity. A
 * view model is built either from the items or from an error, which leaves Items null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation {
	public class StatisticsViewItem : Displayable {
		string description;
		int quantity;
		bool isBold;


		public StatisticsViewItem() {
		}

		public string Description {
			get {
				return this.description;
			}
			// Each setter raises a change notification only when the value really changes.
			set {
				if (this.description != value) {
					this.description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		public int Quantity {
			get {
				return this.quantity;
			}
			set {
				if (this.quantity != value) {
					this.quantity = value;
					OnPropertyChanged("Quantity");
				}
			}
		}

		public bool IsBold {
			get {
				return this.isBold;
			}
			set {
				if (this.isBold != value) {
					this.isBold = value;
					OnPropertyChanged("IsBold");
				}
			}
		}

		/// <summary>
		/// Copies name, description and quantity; IsBold stays false, so only the total row is
		/// bold.
		/// </summary>
		public static StatisticsViewItem FromItem(StatisticsItem item) {
			if (item == null)
				throw new ArgumentNullException("item");

			StatisticsViewItem viewItem = new StatisticsViewItem {
				DisplayName = item.Name,
				Description = item.Description,
				Quantity = item.Quantity
			};

			return viewItem;
		}
	}

	public class StatisticsViewModel : NodeDataViewModelBase {
		StatisticsViewItem[] items;



		/// <summary>
		/// A null source leaves Items null. Otherwise, for quantities 3 and 5 the rows are 3, 5 and
		/// a bold total of 8; source is enumerated twice, by Select and by Sum.
		/// </summary>
		public StatisticsViewModel(IEnumerable<StatisticsItem> source) {
			if (source != null) {
				var items = new List<StatisticsViewItem>(source.Select(c => StatisticsViewItem.FromItem(c)));

				items.Add(new StatisticsViewItem {
					DisplayName = Resources.Total,
					IsBold = true,
					Quantity = source.Sum(c => c.Quantity)
				});

				this.items = items.ToArray();
			}
		}

		/// <summary>
		/// Used when statistics could not be loaded; no rows are built.
		/// </summary>
		public StatisticsViewModel(Exception error) {
			Error = error;
		}

		public StatisticsViewItem[] Items {
			get {
				return this.items;
			}
		}
	}
}
