using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.XamlSpy.Presentation.Members;

namespace FirstFloor.XamlSpy.Windows.Controls.Editors
{
    /// <summary>
    /// Edits a member's value as text; the new text is set when the box loses focus.
    /// </summary>
    public class PlainTextEditor : MemberEditor
    {
        public PlainTextEditor(MemberDescriptor descriptor)
            : base(descriptor)
        {
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
            this.Content = box;
        }
    }
}
