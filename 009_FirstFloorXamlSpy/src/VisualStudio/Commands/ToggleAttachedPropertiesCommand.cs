/*
 * Menu command 308 runs ToggleAttachedCommand from the imported members view model. It appears
 * checked whenever IncludeAttached is true, and the flag is read again each time its status is
 * queried.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using FirstFloor.XamlSpy.Presentation;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ToggleAttachedPropertiesCommand : ShellCommand
    {
        private readonly MembersViewModel vm;

        [ImportingConstructor]
        public ToggleAttachedPropertiesCommand(MembersViewModel vm)
            : base(CommandSetIds.XamlSpy, 308, vm.ToggleAttachedCommand)
        {
            this.vm = vm;
        }

        protected override void OnBeforeQueryStatus(OleMenuCommand cmd)
        {
            base.OnBeforeQueryStatus(cmd);

            cmd.Checked = this.vm.IncludeAttached;
        }
    }
}
