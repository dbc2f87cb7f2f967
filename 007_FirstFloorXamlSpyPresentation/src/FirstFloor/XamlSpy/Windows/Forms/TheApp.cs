using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Interop;

namespace FirstFloor.XamlSpy.Windows.Forms
{
    /// <summary>
    /// The application's message loop as the hosted Windows Forms controls see it: a mouse button
    /// released over a registered handler's window is handed to that handler.
    /// </summary>
    internal sealed class TheApp
    {
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONUP = 0x0208;

        private static TheApp current;
        private readonly List<WeakReference<IMouseButtonHandler>> handlers = new List<WeakReference<IMouseButtonHandler>>();

        private TheApp()
        {
            ComponentDispatcher.ThreadFilterMessage += OnThreadFilterMessage;
        }

        public static TheApp Current
        {
            get { return current ?? (current = new TheApp()); }
        }

        public void RegisterMouseButtonHandler(IMouseButtonHandler handler)
        {
            this.handlers.Add(new WeakReference<IMouseButtonHandler>(handler));
        }

        private void OnThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            MouseButtons button;
            switch (msg.message)
            {
                case WM_LBUTTONUP: button = MouseButtons.Left; break;
                case WM_RBUTTONUP: button = MouseButtons.Right; break;
                case WM_MBUTTONUP: button = MouseButtons.Middle; break;
                default: return;
            }
            // the position is in the low and high words of lParam, relative to the window
            var position = msg.lParam.ToInt64();
            var e = new MouseEventArgs(button, 1, (short)(position & 0xffff), (short)((position >> 16) & 0xffff), 0);

            this.handlers.RemoveAll(r => { IMouseButtonHandler h; return !r.TryGetTarget(out h); });
            foreach (var reference in this.handlers.ToArray())
            {
                IMouseButtonHandler handler;
                if (reference.TryGetTarget(out handler) && handler.HWnd == msg.hwnd)
                {
                    handler.OnMouseButtonUp(e);
                }
            }
        }
    }
}
