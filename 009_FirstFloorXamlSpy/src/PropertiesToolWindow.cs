/*
 * Hosts the XamlSpy properties view as a tool window and ties its search box to the Filter of the
 * shared MembersViewModel in both directions. After the base class composes the content, creation
 * fetches the view model from the package container and listens for its property changes. Typing
 * starts a PropertyFilterTask that copies the query text into Filter, and clearing the search sets
 * Filter to null. In the other direction, whenever Filter becomes null or empty, the window asks
 * its search host to search with no query.
 */
using System;
using System.ComponentModel;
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
	[Guid("A11BC121-4319-4662-B31B-81566E4919DB")]
	public class PropertiesToolWindow : ToolWindowBase
	{
		private MembersViewModel viewModel;

		public PropertiesToolWindow()
		{
			Caption = "XamlSpy Properties";

			BitmapResourceID = 301;
			BitmapIndex = 0;

			ToolBar = new CommandID(CommandSetIds.guidXamlSpyWindowToolBarCmdSet, 1536);
			ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;

			Content = new XamlSpyProperties();
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			var container = ((XamlSpyPackage)Package).GetContainer();

			viewModel = container.GetExportedValue<MembersViewModel>();
            // Subscribed here rather than in the constructor because the view model only exists
            // once the container has supplied it.
            viewModel.PropertyChanged += OnPropertyChanged;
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

			return new PropertyFilterTask(dwCookie, pSearchQuery, pSearchCallback, viewModel);
		}

		public override void ClearSearch()
		{
			base.ClearSearch();

			viewModel.Filter = null;
		}

		public override void ProvideSearchSettings(Microsoft.VisualStudio.Shell.Interop.IVsUIDataSource pSearchSettings)
		{
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.ControlMinWidthProperty.Name, (uint)125);
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.RestartSearchIfUnchangedProperty.Name, true);
			// Instant start reruns the filter as the user types.
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchStartTypeProperty.Name, (uint)VSSEARCHSTARTTYPE.SST_INSTANT);
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchWatermarkProperty.Name, "Filter properties");
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchProgressTypeProperty.Name, (uint)0);
			Utilities.SetValue(pSearchSettings, SearchSettingsDataSource.SearchTooltipProperty.Name, "Filter properties by text");
		}

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Filter changes count here, and only when Filter has been emptied; a non-empty
            // filter set elsewhere is not copied back into the search box.
            if(e.PropertyName == "Filter" && String.IsNullOrEmpty(viewModel.Filter))
            {
                this.SearchHost.SearchAsync(null);
            }
        }

	}
}
