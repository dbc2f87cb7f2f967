/*
 * Enumerates window trackers and the elements each tracker holds.
 */
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows.Controls.Primitives;

internal sealed partial class WindowTracker : IDisposable {
	
	/// <summary>
	/// awu() always comes first. Out of browser, each further window, skipping the first in
	/// Application.Current.Windows, is added through st.
	/// </summary>
	static IEnumerable<WindowTracker> Windows {
		get {
			yield return awu();
			if (Application.Current.IsRunningOutOfBrowser) {
				foreach (Window window in Application.Current.Windows.OfType<Window>().Skip(1))
					yield return st(window);
			}
		}
	}
	
	/// <summary>
	/// When sg is null nothing is yielded; otherwise sg precedes the awy(recursive) elements.
	/// </summary>
	public IEnumerable<UIElement> GetChildElements(bool recursive) {
		if (sg != null) {
			yield return sg;
			foreach (UIElement element in awy(recursive))
				yield return element;
		}
	}
}
