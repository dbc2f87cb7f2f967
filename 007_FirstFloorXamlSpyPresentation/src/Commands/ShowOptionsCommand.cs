using System;
using System.ComponentModel.Composition;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Presentation.Mui;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation.Commands {
    [Command("cmd://showoptions")]
    public class ShowOptionsCommand : CommandBase {
        [Import]
        private IDialogService Dialogs{ get; set; }

        [Import]
        private NotificationViewModel Notification { get; set; }

        protected override void OnExecute(object parameter) {
            try {
                this.Dialogs.ShowOptions();
            } catch (Exception e) {
                // Uses notification id 1, so a later failure replaces an earlier one and the error
                // never escapes the command.
                Notification.AddNotification(1, NotificationStatus.Error, ApplicationStrings.ShowOptionsError, ExceptionHelper.GetErrorMessage(e));
            }
        }
    }
}
