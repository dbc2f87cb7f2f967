using FirstFloor.XamlSpy.Presentation.Members;

namespace FirstFloor.XamlSpy.Windows.Controls.Editors
{
    /// <summary>
    /// Gives a member whose type has standard values (as the app describes the type) a
    /// <see cref="StandardValuesEditor"/>, any other member a <see cref="PlainTextEditor"/>.
    /// </summary>
    public class DefaultMemberEditorFactory : IMemberEditorFactory
    {
        public MemberEditor CreateEditor(MemberDescriptor descriptor)
        {
            var definition = descriptor.Member.MemberDefinition;
            var type = definition == null ? null : definition.MemberTypeDefinition;

            if (type != null && type.StandardValues != null && type.StandardValues.Length > 0)
            {
                return new StandardValuesEditor(descriptor, type.StandardValues, type.StandardValuesExclusive);
            }
            return new PlainTextEditor(descriptor);
        }
    }
}
