/*
 * Menu command 322 runs the visualizer view model's rectangle zoom toggle. Its check mark follows
 * IsRectangleZoomEnabled, and the flag is refreshed after the base status handling on every query.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using FirstFloor.XamlSpy.Presentation;

namespace FirstFloor.XamlSpy.VisualStudio.Commands
{
    [Export(typeof(ShellCommand))]
    public class ToggleRectangleZoomCommand : ShellCommand
    {
        private readonly VisualizerViewModel vm;

        [ImportingConstructor]
        public ToggleRectangleZoomCommand(VisualizerViewModel vm)
            : base(CommandSetIds.XamlSpy, 322, vm.ToggleRectangleZoomCommand)
        {
            this.vm = vm;
        }

        protected override void OnBeforeQueryStatus(OleMenuCommand cmd)
        {
            base.OnBeforeQueryStatus(cmd);

            cmd.Checked = this.vm.IsRectangleZoomEnabled;
        }
    }
}
