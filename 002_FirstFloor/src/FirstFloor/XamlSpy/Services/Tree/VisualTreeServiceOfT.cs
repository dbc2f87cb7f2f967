using System;
using System.Windows;

namespace FirstFloor.XamlSpy.Services.Tree {

	/// <summary>
	/// Tracks changes in visual tree. The generic type determines the concrete type of visual being tracked.
	/// </summary>
	public abstract class VisualTreeService<T> : TreeService<T>, IVisualTreeService<T> where T : class {

		#region Properties

		private T selectedVisual;
		private _SelectionSettings selectionSettings = CreateDefaultSettings();

		/// <summary>
		/// Gets or sets the currently selected visual.
		/// </summary>
		public T SelectedVisual {
			get { return selectedVisual; }
			set {
				// Comparison is by reference, so assigning the current visual again raises no
				// event.
				if (selectedVisual != value) {
					selectedVisual = value;
					OnSelectedVisualChanged();
				}
			}
		}

		private static _SelectionSettings CreateDefaultSettings() {
			return new _SelectionSettings {Options = SelectionOptions.Default, Color = 0xffff0000};
		}

		public _SelectionSettings SelectionSettings {
			get { return selectionSettings; }
			set {
				// Null restores the defaults, so the getter never returns null. Each default
				// object is new and compares unequal, which means assigning null always raises
				// SelectionSettingsChanged.
				value = value ?? CreateDefaultSettings();
				if (selectionSettings != value) {
					selectionSettings = value;
					OnSelectionSettingsChanged();
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when <see cref="SelectedVisual"/> changes.
		/// </summary>
		public event EventHandler SelectedVisualChanged;

		/// <summary>
		/// Occurs when <see cref="SelectionSettings"/> changes.
		/// </summary>
		public event EventHandler SelectionSettingsChanged;

		/// <summary>
		/// Raises <see cref="SelectedVisualChanged"/> event.
		/// </summary>
		protected virtual void OnSelectedVisualChanged() {
			// A local copy keeps a handler that unsubscribes between the null check and the call
			// from causing a NullReferenceException.
			var changed = SelectedVisualChanged;
			if (changed != null) {
				changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises <see cref="SelectionSettingsChanged"/> event.
		/// </summary>
		protected virtual void OnSelectionSettingsChanged() {
			var changed = SelectionSettingsChanged;
			if (changed != null) {
				changed(this, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Renders the specified visual to the bitmap considering given constraints.
		/// </summary>
		public virtual _Bitmap RenderToBitmap(T visual, double maxWidth, double maxHeight) {
			// Rendering is only available in derived types that override this.
			throw new NotSupportedException();
		}
	}
}
