using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.XamlSpy.Presentation.Members;

namespace FirstFloor.XamlSpy.Windows.Controls.Editors
{
    /// <summary>
    /// The editor of one member: its content edits the member's value, read-only when the member is,
    /// and shows the error of the last edit that failed as its tooltip.
    /// </summary>
    public abstract class MemberEditor : ContentControl
    {
        protected MemberEditor(MemberDescriptor descriptor)
        {
            this.Descriptor = descriptor;
            this.DataContext = descriptor;
            this.IsEnabled = !descriptor.IsReadOnly;
            SetBinding(ToolTipProperty, new Binding("Error"));
        }

        /// <summary>
        /// Gets the member this editor edits.
        /// </summary>
        public MemberDescriptor Descriptor { get; private set; }
    }
}
