/*
 * Hosts the XamlSpy visualizer as a tool window with its own caption, icon, toolbar and content.
 * Unlike the explorer and properties windows, it offers no search. Its content composition and
 * command registration come entirely from ToolWindowBase when the shell creates it.
 */
using System.ComponentModel.Design;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;

using Microsoft.Internal.VisualStudio.PlatformUI;

using FirstFloor.XamlSpy.Windows;
using FirstFloor.XamlSpy.VisualStudio.Commands;
using FirstFloor.XamlSpy.Presentation;


namespace FirstFloor.XamlSpy
{
	[Guid("164EF5F4-9685-46BB-8EDA-B4CB3425D149")]
	public class VisualizerToolWindow : ToolWindowBase
	{
		public VisualizerToolWindow()
		{
			Caption = "XamlSpy Visualizer";

			BitmapResourceID = 301;
			BitmapIndex = 0;

			ToolBar = new CommandID(CommandSetIds.guidXamlSpyWindowToolBarCmdSet, 1792);
			ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;

			Content = new XamlSpyVisualizer();
		}

		[Import]
		VisualizerViewModel viewModel
		{
			get;
			set;
		}
	}
}
