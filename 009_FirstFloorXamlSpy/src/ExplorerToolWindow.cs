/*
 * Hosts the XamlSpy explorer tree as a Visual Studio tool window and routes the window's search
 * box into the explorer view model. The constructor sets the caption, icon, toolbar and content.
 * When the shell creates the window, the base class composes the content and registers commands,
 * and then this class fetches the shared ExplorerViewModel from the package container. Searches
 * start on demand, and each one builds an ExplorerSearchTask that pushes the query text into that
 * view model. Clearing the search resets the view model's term to null.
 */
using System.ComponentModel.Design;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;

using Microsoft.Internal.VisualStudio.PlatformUI;

using FirstFloor.XamlSpy.Windows;
using FirstFloor.XamlSpy.VisualStudio.Commands;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.VisualStudio.Search;


namespace FirstFloor.XamlSpy
{
	[Guid("E5CFEEEC-0EAE-47A1-8146-D110167BFF7F")]
	public class ExplorerToolWindow : ToolWindowBase
	{
		/// <summary>
		/// Null until OnToolWindowCreated runs, so CreateSearch and ClearSearch depend on the
		/// window having been created first.
		/// </summary>
		private ExplorerViewModel viewModel;

		public ExplorerToolWindow()
		{
			Caption = "XamlSpy Explorer";

			BitmapResourceID = 301;
			BitmapIndex = 0;

			ToolBar = new CommandID(CommandSetIds.guidXamlSpyWindowToolBarCmdSet, 513);
			ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;

			Content = new XamlSpyExplorer();
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			var container = ((XamlSpyPackage)Package).GetContainer();

			viewModel = container.GetExportedValue<ExplorerViewModel>();
		}


		public override bool SearchEnabled
		{
			get { return true; }
		}

		public override IVsSearchTask CreateSearch(uint dwCookie, Microsoft.VisualStudio.Shell.Interop.IVsSearchQuery pSearchQuery, Microsoft.VisualStudio.Shell.Interop.IVsSearchCallback pSearchCallback)
		{
			if (pSearchQuery == null || pSearchCallback == null)
			{
				return null;
			}

			return new ExplorerSearchTask(dwCookie, pSearchQuery, pSearchCallback, viewModel);
		}

		public override void ClearSearch()
		{
			base.ClearSearch();

			viewModel.SearchTerm = null;
		}

		public override void ProvideSearchSettings(Microsoft.VisualStudio.Shell.Interop.IVsUIDataSource pSearchSettings)
		{
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.ControlMinWidthProperty.Name, (uint)125);
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.RestartSearchIfUnchangedProperty.Name, true);
			// On-demand start means the search runs when the user commits the query, not on every
			// keystroke as it does in the properties window.
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchStartTypeProperty.Name, (uint)VSSEARCHSTARTTYPE.SST_ONDEMAND);
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchWatermarkProperty.Name, "Find in Tree");
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchProgressTypeProperty.Name, (uint)0);
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchTooltipProperty.Name, "Search Tree for text");
		}
    }
}
