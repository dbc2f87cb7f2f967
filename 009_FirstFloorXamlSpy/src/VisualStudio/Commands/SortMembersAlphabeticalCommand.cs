/*
 * Menu command 304 runs the members view model's alphabetical toggle. It shows a check mark while
 * IsAlphabetical is true, and the flag is read again on every status query.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using FirstFloor.XamlSpy.Presentation;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class SortMembersAlphabeticalCommand : ShellCommand
    {
        private readonly MembersViewModel vm;

        [ImportingConstructor]
        public SortMembersAlphabeticalCommand(MembersViewModel vm)
            : base(CommandSetIds.XamlSpy, 304, vm.ToggleAlphabeticalCommand)
        {
            this.vm = vm;
        }

        protected override void OnBeforeQueryStatus(OleMenuCommand cmd)
        {
            base.OnBeforeQueryStatus(cmd);

            cmd.Checked = this.vm.IsAlphabetical;
        }
    }
}
