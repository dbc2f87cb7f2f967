/*
 * Runs one explorer search by handing the query text to the explorer view model on the UI thread
 * and then starting the view model's own search.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using FirstFloor.XamlSpy.Presentation;


namespace FirstFloor.XamlSpy.VisualStudio.Search
{
	public class ExplorerSearchTask : VsSearchTask
	{
		private ExplorerViewModel viewModel;

		public ExplorerSearchTask(uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchCallback pSearchCallback, ExplorerViewModel vm)
			: base(dwCookie, pSearchQuery, pSearchCallback)
		{
			this.viewModel = vm;
		}

		protected override void OnStartSearch()
		{
			// The update is queued rather than run inline, so base.OnStartSearch may report
			// completion before the view model has changed.
			ThreadHelper.BeginUIInvoke(OnFilterChange);

			base.OnStartSearch();
		}

		void OnFilterChange()
		{
			viewModel.SearchTerm = SearchQuery.SearchString;
			viewModel.StartSearch();
		}
	}
}
