using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Issues notifications when the license changes.
	/// </summary>
	public static class LicenseNotifier {
		/// <summary>
		/// Occurs when license is about to change.
		/// </summary>
		public static event EventHandler LicenseChanging;

		/// <summary>
		/// Occurs when license changed.
		/// </summary>
		public static event EventHandler LicenseChanged;

		/// <summary>
		/// Notifies that license has changed.
		/// </summary>
		public static void OnLicenseChanged() {
			// The delegates are copied to locals so that a handler unsubscribing concurrently
			// cannot cause a null call.
			var changing = LicenseChanging;
			if (changing != null) {
				// Every LicenseChanging handler runs before any LicenseChanged handler, and both
				// are raised with a null sender.
				changing(null, EventArgs.Empty);
			}
			var changed = LicenseChanged;
			if (changed != null) {
				changed(null, EventArgs.Empty);
			}
		}
	}
}
