/*
 * Represents one node of a remote automation tree and forwards its operations to the remote app by
 * naming a remote method and passing this node's Id.Key or the pattern's arguments. The pattern
 * interfaces are implemented explicitly, so callers reach them only through the interface type.
 * Rendering works through the matching visual: the automation node is first mapped to a
 * VisualObject, which then draws itself.
 */
using FirstFloor.XamlSpy.Automation;
using FirstFloor.XamlSpy.Services;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace FirstFloor.XamlSpy
{
	public partial class AutomationObject : RemoteTreeObject<AutomationObject, AutomationTree>, IExpandCollapseProvider, IInvokeProvider, IScrollProvider, ITextProvider, IValueProvider, IVisualizable
	{
		internal AutomationObject(AutomationTree tree, _TreeObject o) : base(tree, o)
		{
		}

		public async Task<global::System.Collections.ObjectModel.ReadOnlyCollection<string>> GetSupportedPatternsAsync()
		{
			// The remote call returns a plain string array for this node's key, and it is wrapped
			// read-only so callers cannot change the list.
			return new global::System.Collections.ObjectModel.ReadOnlyCollection<string>(await this.Tree.GetAppService<RemoteAppService>().InvokeAsync<string[]>("GetSupportedPatterns", new object[] { base.Id.Key }));
		}

		public void SelectVisual()
		{
			// The call is not awaited and no result is read, so nothing comes back to the caller.
			this.Tree.GetAppService<RemoteAppService>().InvokeOneWay("SelectVisual", new object[] { base.Id.Key });
		}

		public async Task<VisualObject> GetVisualAsync()
		{
			_TreeObject treeObject = await this.Tree.GetAppService<RemoteAppService>().InvokeAsync<_TreeObject>("GetVisual", new object[] { base.Id.Key });
			VisualObject result;
			// A null reply is returned as null instead of being handed to the factory.
			if (treeObject == null)
			{
				result = null;
			}
			else
			{
				// The object is built by the VisualTree service's factory, not by this tree, so it
				// belongs to the visual tree.
				result = await this.Tree.GetAppService<VisualTree>().Factory.CreateObjectAsync(treeObject);
			}
			return result;
		}

		async Task IExpandCollapseProvider.CollapseAsync()
		{
			await this.InvokePatternAsync("Collapse", new object[0]);
		}

		async Task IExpandCollapseProvider.ExpandAsync()
		{
			await this.InvokePatternAsync("Expand", new object[0]);
		}

		async Task IInvokeProvider.InvokeAsync()
		{
			await this.InvokePatternAsync("Invoke", new object[0]);
		}

		async Task IScrollProvider.ScrollAsync(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
		{
			// The enum values are sent as ints, horizontal first.
			await this.InvokePatternAsync("Scroll", new object[] { (int)horizontalAmount, (int)verticalAmount });
		}

		async Task IScrollProvider.SetScrollPercentAsync(double horizontalPercent, double verticalPercent)
		{
			await this.InvokePatternAsync("SetScrollPercent", new object[] { horizontalPercent, verticalPercent });
		}

		/// <summary>
		/// Each text provider member sends the remote pattern call named after it.
		/// </summary>
		Task<Value> ITextProvider.GetSelectionAsync()
		{
			// This is not async: the Value task is returned directly so the caller gets the
			// pattern's result.
			return this.InvokePatternAsync("GetSelection", new object[0]);
		}

		Task<Value> ITextProvider.GetVisibleRangesAsync()
		{
			return this.InvokePatternAsync("GetVisibleRanges", new object[0]);
		}

		Task<Value> ITextProvider.RangeFromPointAsync(Point screenLocation)
		{
			return this.InvokePatternAsync("RangeFromPoint", new object[] { screenLocation });
		}

		async Task IValueProvider.SetValueAsync(string value)
		{
			await this.InvokePatternAsync("SetValue", new object[] { value });
		}

		public async Task<global::System.Windows.Media.Imaging.BitmapSource> RenderToBitmapAsync(double maxWidth, double maxHeight)
		{
			VisualObject visual = await this.GetVisualAsync();
			global::System.Windows.Media.Imaging.BitmapSource result;
			// With no visual there is nothing to render, so null is returned.
			if (visual == null)
			{
				result = null;
			}
			else
			{
				result = await visual.RenderToBitmapAsync(maxWidth, maxHeight);
			}
			return result;
		}
	}
}
