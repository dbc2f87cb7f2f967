/*
 * Settings page whose view model supplies a list of links; fragment navigation selects the link
 * matching the fragment.
 */
using System;
using System.ComponentModel.Composition;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Presentation.Mui;
using FirstFloor.XamlSpy.Windows.Controls;
using NLog;
using System.Linq;

namespace App.Views
{
    [ContentAttribute("/settings")]
    public sealed partial class SettingsPage : ContentBase
    {
        private o info;

        public SettingsPage (  ) {
            InitializeComponent();
        }

        [Import]
        private o ViewModel {
            get { return info; }
            set { info = value; }
        }

        public override void OnImportsSatisfied()
        {
            this.DataContext = this.ViewModel;
        }

        public override void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
            // Compares each link's Source text with the fragment ignoring case, so fragment
            // "General" matches a Source of "general"; with no match the first link's Source is
            // used, and First throws if Links is empty.
            var source =
                ((ViewModel.Links).Where(link => String.Compare(link.Source.ToString(), e.Fragment, StringComparison.OrdinalIgnoreCase) ==
                         0)).Select(link => link.Source)
                    .FirstOrDefault () ?? (ViewModel.Links).First().Source;
            ViewModel.SelectedSource = source;
        }
    }
}
