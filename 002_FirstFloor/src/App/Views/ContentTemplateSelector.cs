/*
 * Data-type template selector whose only setup is the generated InitializeComponent call.
 */
using FirstFloor.XamlSpy.Windows;

namespace App.Views
{
    public sealed partial class ContentTemplateSelector : DataTypeTemplateSelector
    {
        public ContentTemplateSelector (  ) {
            InitializeComponent();
        }
    }
}
