using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.XamlSpy.Presentation.Members;

namespace FirstFloor.XamlSpy.Windows.Controls.Editors
{
    /// <summary>
    /// Edits a member's value by choosing one of its type's standard values; other text may be typed
    /// too when the values aren't exclusive.
    /// </summary>
    public class StandardValuesEditor : MemberEditor
    {
        public StandardValuesEditor(MemberDescriptor descriptor, string[] values, bool exclusive)
            : base(descriptor)
        {
            var box = new ComboBox { ItemsSource = values, IsEditable = !exclusive };
            box.SetBinding(ComboBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
            this.Content = box;
        }
    }
}
