/*
 * Lets a control registered with the app receive mouse button releases for one window.
 */
using System;
using System.Windows.Forms;

namespace FirstFloor.XamlSpy.Windows.Forms
{
	public interface IMouseButtonHandler
	{
		/// <summary>
		/// CustomPropertyGrid returns its inner view's handle here, not its own.
		/// </summary>
		IntPtr HWnd { get; }
		void OnMouseButtonUp(MouseEventArgs e);
	}
}
