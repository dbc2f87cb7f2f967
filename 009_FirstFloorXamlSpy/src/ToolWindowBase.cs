/*
 * Shared base for the XamlSpy tool windows. When the shell creates a window, its Content gets its
 * imports from the package's composition container. Every exported ShellCommand that accepts the
 * window's Caption is added to the window's menu command service; if that service is unavailable,
 * no commands are registered.
 */
using System.Windows.Controls;
using System.ComponentModel.Design;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using Microsoft.VisualStudio.Shell;

using FirstFloor.ModernUI.Presentation;

using FirstFloor.XamlSpy.VisualStudio.Commands;
using System.Linq;


namespace FirstFloor.XamlSpy
{
	public abstract class ToolWindowBase : ToolWindowPane
	{
		public ToolWindowBase()
			: base(null)
		{
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			var container = ((XamlSpyPackage)Package).GetContainer();
			container.ComposeParts(Content);

			var menuCommandService = (GetService(typeof(IMenuCommandService)) as OleMenuCommandService);
			if (menuCommandService != null)
			{
				foreach (var shellCommand in container.GetExportedValues<ShellCommand>().Where(x => x.IsValidForToolWindow(Caption)))
				{
					menuCommandService.AddCommand(shellCommand.GetMenuCommand());
				}
			}
		}
	}
}
