/*
 * Menu command 326 runs the explorer view model's auto selection toggle. Its check mark follows
 * IsAutoSelectionModeEnabled, and the flag is set after the base status handling on every query.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using FirstFloor.XamlSpy.Presentation;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ToggleAutoSelectionModeCommand : ShellCommand
    {
        private readonly ExplorerViewModel vm;

        [ImportingConstructor]
        public ToggleAutoSelectionModeCommand(ExplorerViewModel vm)
            : base(CommandSetIds.XamlSpy, 326, vm.ToggleAutoSelectionModeCommand)
        {
            this.vm = vm;
        }

        protected override void OnBeforeQueryStatus(OleMenuCommand cmd)
        {
            base.OnBeforeQueryStatus(cmd);

            cmd.Checked = this.vm.IsAutoSelectionModeEnabled;
        }
    }
}
