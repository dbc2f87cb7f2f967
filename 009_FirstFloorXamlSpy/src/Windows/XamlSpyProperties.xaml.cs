using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Presentation.Members;
using FirstFloor.XamlSpy.VisualStudio;
using Microsoft.VisualStudio.Shell;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Windows.Controls;
using FirstFloor.XamlSpy.Windows.Controls.Editors;

namespace FirstFloor.XamlSpy.Windows
{
    public partial class XamlSpyProperties : XamlSpyControlBase, IMemberEditorFactory
    {
        // Create CommandID object of the context menu which is owned by the window 
        private static readonly CommandID ContextMenu = new CommandID(CommandSetIds.GuidXamlSpyCmdSet, 1537);

        /// <summary>
        /// Builds the default editors. This control only applies its own styles to them.
        /// </summary>
        private readonly IMemberEditorFactory _innerFactory = new DefaultMemberEditorFactory();

        public XamlSpyProperties()
        {
            InitializeComponent();
            // Makes the grid request every editor from this control.
            memberGrid.MemberEditorFactory = this;
        }

        // Gets sets the already populated member view model from the MEF container
        [Import]
        MembersViewModel MembersViewModel { get; set; }

        public override void OnImportsSatisfied()
        {
            DataContext = MembersViewModel;
        }

        /// <summary>
        /// Marks the event handled only when the menu is shown, so the default handling does not
        /// run as well.
        /// </summary>
        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Get the OleMenuCommandService object from the VSServiceProvider
            var mcs = ServiceProvider.GetMenuCommandService();

            if (mcs != null)
            {
                // Find the position of the mouse so that we could display the context menu there
                Point pos = PointToScreen(e.GetPosition(this));
                mcs.ShowContextMenu(ContextMenu, (int)pos.X, (int)pos.Y);
                e.Handled = true;
            }
        }

        MemberEditor IMemberEditorFactory.CreateEditor(MemberDescriptor descriptor)
        {
            MemberEditor editor = _innerFactory.CreateEditor(descriptor);
            
            if (editor is PlainTextEditor)
            {
                // Looks up a keyed style on the root grid by cast. A key that is not found yields
                // null.
                editor.Style = (Style)rootGrid.Resources["PlainText"];
            }
            else if (editor is StandardValuesEditor)
            {
                editor.Style = (Style)rootGrid.Resources["Combobox"];
            }

            return editor;
        }
    }
}
