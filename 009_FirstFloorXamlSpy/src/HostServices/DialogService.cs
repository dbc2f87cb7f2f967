using System;
using System.Windows;
using Microsoft.VisualStudio.Shell.Interop;

namespace FirstFloor.XamlSpy.HostServices
{
    /// <summary>
    /// Shows messages in the shell's own message box.
    /// </summary>
    internal static class DialogService
    {
        /// <summary>
        /// Shows the message with the given buttons and image, and returns the button the user chose.
        /// </summary>
        public static MessageBoxResult ShowMessage(IVsUIShell shell, string message, MessageBoxButton button, MessageBoxImage image)
        {
            OLEMSGICON icon;
            switch (image)
            {
                case MessageBoxImage.Error:
                    icon = OLEMSGICON.OLEMSGICON_CRITICAL;
                    break;
                case MessageBoxImage.Question:
                    icon = OLEMSGICON.OLEMSGICON_QUERY;
                    break;
                case MessageBoxImage.Warning:
                    icon = OLEMSGICON.OLEMSGICON_WARNING;
                    break;
                case MessageBoxImage.Information:
                    icon = OLEMSGICON.OLEMSGICON_INFO;
                    break;
                default:
                    icon = OLEMSGICON.OLEMSGICON_NOICON;
                    break;
            }

            // The buttons and the result have the same values as the Win32 message box's.
            Guid clsid = Guid.Empty;
            int result;
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(shell.ShowMessageBox(0, ref clsid, null, message, null, 0,
                (OLEMSGBUTTON)button, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, icon, 0, out result));
            return (MessageBoxResult)result;
        }
    }
}
