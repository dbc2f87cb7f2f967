/*
 * Presents the automation peer tree as a tree service layered on the visual tree service. Roots
 * are found by walking the visual roots depth-first until an element yields a peer, while parent
 * and child links come straight from the peers. Keys of framework element peers reuse the
 * visual-tree key of their owner, and other peers get an XPath-style expression; the two key forms
 * are told apart by whether they contain a slash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FirstFloor.XamlSpy.Services.Tree
{
	class AutomationTreeService : TreeService<AutomationPeer>, IVisualTreeTranslatable
	{
		const string AutomationPeerSuffix = "AutomationPeer";

		public override IEnumerable<AutomationPeer> GetRootObjects()
		{
			var visualTreeService = ServiceProvider.GetService<VisualTreeService>();
			Stack<UIElement> stack = new Stack<UIElement>();
			// Roots are pushed in reverse so that they pop in their original order.
			foreach (UIElement rootElement in visualTreeService.GetRootObjects().OfType<UIElement>().Reverse())
				stack.Push(rootElement);

			while (stack.Count > 0)
			{
				UIElement e = stack.Pop();

				// note: does not return items in explorer-style document order
				var peer = UIElementAutomationPeer.CreatePeerForElement(e);
				// An element that has a peer is yielded and its subtree is not searched further;
				// only elements without a peer have their visual children pushed.
				if (peer != null)
					yield return peer;
				else
					foreach (UIElement child in visualTreeService.GetChildren(e).OfType<UIElement>().Reverse())
						stack.Push(child);
			}
		}

		public override AutomationPeer GetParent(AutomationPeer o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			return o.GetParent();
		}

		public override IEnumerable<AutomationPeer> GetChildren(AutomationPeer o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			// A null child collection from the peer becomes an empty sequence, so callers can
			// always enumerate.
			return o.GetChildren() ?? Enumerable.Empty<AutomationPeer>();
		}

		public override string GetKey(AutomationPeer o)
		{
			var automationPeer = o as FrameworkElementAutomationPeer;
			// A visual-tree key lets the element be found again through the visual tree service
			// and re-wrapped in GetObject.
			if (automationPeer != null)
				return ServiceProvider.GetService<VisualTreeService>().GetKey(automationPeer.Owner);
			else
				return this.GetXPathExpression(o);
		}

		public override AutomationPeer GetObject(string key)
		{
			// Any key containing '/' is resolved as XPath; every other key is treated as a
			// visual-tree key.
			if (IsXPathExpression(key))
				return this.XPathSelectObject(key, null);

			var element = (UIElement) ServiceProvider.GetService<VisualTreeService>().GetObject(key);
			if (element != null)
				return UIElementAutomationPeer.CreatePeerForElement(element);
			else
				return null;
		}

		public override string GetName(AutomationPeer o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			string name = o.GetName();
			// Empty names are normalized to null.
			if (!string.IsNullOrEmpty(name))
				return name;
			else
			    return null;
		}

		public override string GetDisplayName(AutomationPeer o)
		{
			string name = base.GetDisplayName(o);

			// For example, "ButtonAutomationPeer" becomes "Button"; a name that is exactly
			// "AutomationPeer" is kept, because of the length check.
			if (name.EndsWith(AutomationPeerSuffix) && name.Length > AutomationPeerSuffix.Length)
				name = name.Substring(0, name.Length - AutomationPeerSuffix.Length);

			return name;
		}

		public override string GetSourceInfo(AutomationPeer o)
		{
			var automationPeer = o as FrameworkElementAutomationPeer;
			if (automationPeer != null && automationPeer.Owner != null)
				return XamlMetadata.GetSourceInfo(automationPeer.Owner);
			else
				return null;
		}

		public string GetVisualTreeKey(string key)
		{
			// XPath keys have no counterpart in the visual tree, so they translate to null.
			if (IsXPathExpression(key))
				return null;
			else
				return key;
		}

		private static bool IsXPathExpression(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			return (value.IndexOf('/') != -1);
		}
	}
}
