/*
 * Template selector whose contents come from its XAML part, loaded by InitializeComponent.
 */
using FirstFloor.XamlSpy.Windows;

namespace App.Views {
    public sealed partial class SettingsTemplateSelector : DataTypeTemplateSelector {
        public SettingsTemplateSelector() {
            this.InitializeComponent();
        }
    }
}
