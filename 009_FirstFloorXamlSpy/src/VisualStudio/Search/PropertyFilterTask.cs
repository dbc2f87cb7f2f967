/*
 * Runs one properties filter pass by copying the query text into the view model's Filter on the UI
 * thread.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using FirstFloor.XamlSpy.Presentation;


namespace FirstFloor.XamlSpy.VisualStudio.Search
{
	public class PropertyFilterTask : VsSearchTask
	{
		private MembersViewModel viewModel;

		public PropertyFilterTask(uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchCallback pSearchCallback, MembersViewModel vm)
			: base(dwCookie, pSearchQuery, pSearchCallback)
		{
			this.viewModel = vm;
		}

		protected override void OnStartSearch()
		{
			// The update is queued, so the base completes the task without waiting for the filter
			// to apply.
			ThreadHelper.BeginUIInvoke(OnFilterChange);

			base.OnStartSearch();
		}

		void OnFilterChange()
		{
			viewModel.Filter = SearchQuery.SearchString;
		}
	}
}
