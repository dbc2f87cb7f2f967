using System;
using System.Linq;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Platforms.WindowsPhone;

namespace FirstFloor.XamlSpy.Presentation.Apps
{
    /// <summary>
    /// Which of the wizard's commands can run, and the choice of a phone device.
    /// </summary>
    public abstract partial class AddAppWizardViewModelBase
    {
        /// <summary>
        /// An app file can always be picked; the manager of the page's platform reads it.
        /// </summary>
        private bool CanOpenAppFromDisk(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The page about the tools that build Silverlight apps can always be opened.
        /// </summary>
        private bool NavigateToInstallVisualStudioForSilverlight(object parameter)
        {
            return true;
        }

        private bool CanChooseInstalledSilverlightApps(object parameter)
        {
            return this.AppManagers.OfType<SilverlightManager>().Any();
        }

        private bool CanChooseActiveWpfApp(object parameter)
        {
            return this.AppManagers.OfType<WpfManager>().Any();
        }

        private bool CanDeployToDevice(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The chosen device becomes the one apps are deployed to (it is saved in the settings and
        /// marked among the devices); then the app is picked and deployed there.
        /// </summary>
        private void HandleDeviceSelected(DisplayableCommand command, DisplayableCommand deviceCommand, WindowsPhoneManager manager, WindowsPhoneDevice device)
        {
            this.Config.Phone.TargetDevice = device.Id;
            Exception error;
            if (!this.Config.TrySave(out error))
            {
                this.NotificationViewModel.AddNotification(NotificationIds.AppError, NotificationStatus.Warning, Strings.SaveTargetDeviceFailed, ExceptionHelper.GetErrorMessage(error));
            }
            foreach (var child in command.ChildCommands)
            {
                child.IsDefaultCommand = child == deviceCommand;
            }
            OpenAppFromDisk(manager.Platform);
        }
    }
}
