/*
 * Menu command 325 runs the visualizer view model's opaque background toggle. Its check mark
 * follows HasDarkOpaqueBackground, and the flag is refreshed after the base status handling on
 * every query.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using FirstFloor.XamlSpy.Presentation;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ToggleOpaqueBackgroundCommand : ShellCommand
    {
        private readonly VisualizerViewModel vm;

        [ImportingConstructor]
        public ToggleOpaqueBackgroundCommand(VisualizerViewModel vm)
            : base(CommandSetIds.XamlSpy, 325, vm.ToggleOpaqueBackgroundCommand)
        {
            this.vm = vm;
        }

        protected override void OnBeforeQueryStatus(OleMenuCommand cmd)
        {
            base.OnBeforeQueryStatus(cmd);

            cmd.Checked = this.vm.HasDarkOpaqueBackground;
        }
    }
}
