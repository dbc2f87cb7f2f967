/*
 * Settings page at "/settings/service" whose view binds to an imported NetworkPolicyValidator,
 * which is refreshed whenever the page is navigated to.
 */
using System.ComponentModel.Composition;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.XamlSpy.Windows.Controls;

namespace App.Views {
    /// <summary>
    /// The 'Service' settings page.
    /// </summary>
    [FirstFloor.XamlSpy.Presentation.Mui.Content("/settings/service")]
    public sealed partial class ServiceSettingsPage : ContentBase
    {
        public ServiceSettingsPage()
        {
            this.InitializeComponent();
        }

        [Import]
        private NetworkPolicyValidator ServiceController { get; set; }

        /// <summary>
        /// The imported property is null until composition sets it, so the DataContext is assigned
        /// here and not in the constructor.
        /// </summary>
        public override void OnImportsSatisfied() {
            this.DataContext = ServiceController;
        }

        /// <summary>
        /// Calls RefreshStatus on each visit, not only the first.
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs e) {
            ServiceController.RefreshStatus();
        }
    }
}
