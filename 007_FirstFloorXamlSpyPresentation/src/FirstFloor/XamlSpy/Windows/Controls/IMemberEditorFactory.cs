using FirstFloor.XamlSpy.Presentation.Members;
using FirstFloor.XamlSpy.Windows.Controls.Editors;

namespace FirstFloor.XamlSpy.Windows.Controls
{
    /// <summary>
    /// Creates the editor of a member that a <see cref="MemberGridView"/> shows.
    /// </summary>
    public interface IMemberEditorFactory
    {
        MemberEditor CreateEditor(MemberDescriptor descriptor);
    }
}
