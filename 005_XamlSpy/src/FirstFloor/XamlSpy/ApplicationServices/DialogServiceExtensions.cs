/*
 * Adds error reporting to any dialog service. It rejects null arguments, then appends the
 * exception's text from ExceptionHelper below the caller's message. The result is shown with a
 * single OK button and the Hand icon.
 */
namespace FirstFloor.XamlSpy.ApplicationServices
{
    using System;
    using System.Windows;
    using FirstFloor.XamlSpy.Text;

    public static class DialogServiceExtensions
    {
        public static void ShowError(this IDialogService dialogService, string message, Exception error)
        {
            if (dialogService == null)
            {
                throw new ArgumentNullException("dialogService");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            // For the message "Save failed", the text shown is "Save failed", a blank line, then
            // the error text.
            message = TextFormatter.Format("{0}\r\n\r\n{1}", message, ExceptionHelper.GetErrorMessage(error));
            dialogService.ShowMessage(message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
