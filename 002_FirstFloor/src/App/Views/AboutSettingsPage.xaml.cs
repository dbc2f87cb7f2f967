/*
 * Settings page at the "/settings/about" route, bound to an imported AboutViewModel.
 */
using System.ComponentModel.Composition;
using FirstFloor.XamlSpy.Windows.Controls;

namespace App.Views {
    /// <summary>
    /// The 'About' settings page.
    /// </summary>
    [FirstFloor.XamlSpy.Presentation.Mui.Content("/settings/about")]
    public sealed partial class AboutSettingsPage : ContentBase
    {
        public AboutSettingsPage()
        {
            this.InitializeComponent();
        }

        [Import]
        private AboutViewModel AppInfo { get; set; }

        /// <summary>
        /// The import is set after construction, so binding happens here; binding in the
        /// constructor would bind a null DataContext.
        /// </summary>
        public override void OnImportsSatisfied() {
            this.DataContext = AppInfo;
        }
    }
}
