/*
 * GetInstance wraps one newly created walker in a sequence; GetElements yields Root, then its
 * child elements, or nothing when Root is null.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;

internal sealed partial class TreeWalker : IDisposable {
	public static IEnumerable<TreeWalker> GetInstance() {
		yield return Create();
	}

	public IEnumerable<UIElement> GetElements(bool recursive) {
		if (Root == null)
			yield break;
		yield return Root;
		foreach (var element in GetChildElements(recursive))
			yield return element;
	}
}
