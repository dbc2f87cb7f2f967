/*
 * Runs the wizard that adds an app to inspect. GetFirstPage shows one command for each imported
 * AppManager that can process the current app. Each of those commands navigates to a page for its
 * platform, built by the virtual Create*Page methods. From those pages the user can open an app
 * file from disk, pick from the imported installed-Silverlight or active-WPF list pages, or pick a
 * Windows Phone device, whose commands are filled in asynchronously. Most actions call
 * OnRequestClose(true) before the real work goes on, so errors show up as notifications rather
 * than inside the wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Platforms.WindowsPhone;
using FirstFloor.XamlSpy.Text;
using Microsoft.Win32;

namespace FirstFloor.XamlSpy.Presentation.Apps
{
	public abstract partial class AddAppWizardViewModelBase : WizardViewModel
	{

		#region Imports
		/// <summary>
		/// Filled by MEF. GetFirstPage, LoadDeviceCommands and OpenAppFromDisk all select from this
		/// array by type or platform, so composition must be done before any of them runs.
		/// </summary>
		[ImportMany]
		private AppManager[] AppManagers { get; set; }

		[Import]
		private IDialogService DialogService { get; set; }

		[Import]
		private NotificationViewModel NotificationViewModel { get; set; }

		[Import]
		private InstalledSilverlightAppListPageViewModel InstalledSilverlightAppListPage { get; set; }

		[Import]
		private ActiveWpfAppListPageViewModel ActiveWpfAppListPage { get; set; }

		[Import]
		private Config Config { get; set; }


		#endregion

		#region Commands
		/// <summary>
		/// Maps each of the four handled platforms to a command that opens its page. Any other
		/// platform throws NotSupportedException, which would also abort GetFirstPage if a manager
		/// for such a platform reports CanProcessCurrentApp.
		/// </summary>
		private DisplayableCommand CreateCommand(Platform platform)
		{
			var command = new DisplayableCommand()
			{
				DisplayName = DisplayNames.GetDisplayName(platform),
			};

			if (platform == Platform.Silverlight)
			{
				command.Description = Strings.Silverlight_App_Description;
				command.Command = new RelayCommand(SilverlightExecuted);
			}
			else if (platform == Platform.WindowsPhone)
			{
				command.Description = Strings.WindowsPhone_App_Description;
				command.Command = new RelayCommand(WindowsPhoneExecuted);
			}
			else if (platform == Platform.WindowsStore)
			{
				command.Description = Strings.WindowsStore_App_Description;
				command.Command = new RelayCommand(WindowsStoreExecuted);
			}
			else if (platform == Platform.Wpf)
			{
				command.Description = Strings.Wpf_App_Description;
				command.Command = new RelayCommand(WpfExecuted);
			}
			else
			{
				throw new NotSupportedException();
			}

			return command;
		}

		/// <summary>
		/// Creates the Silverlight page.
		/// </summary>
		protected virtual WizardCommandsPageViewModel CreateSilverlightPage()
		{
			return new WizardCommandsPageViewModel()
			{
				DisplayName = Strings.Create_New_Silverlight_App_Title,
				ShowExpressEditionMessage = VisualStudioHelper.IsAnyInstalledVisualStudioExpress(),
				Commands = 
				{
                    new DisplayableCommand()
                    {
                        // Despite the handler's name, this command opens a Silverlight app file
                        // from disk by way of OpenAppFromDisk.
                        DisplayName = Strings.OpenApp_Title,
                        Description = Strings.OpenApp_Description,
                        Command = new RelayCommand(delegate { HandleNavigateToInstallSilverlight(); }, CanOpenAppFromDisk),
                    },
                    new DisplayableCommand()
                    {
                        DisplayName = Strings.NavigateToInstallVisualStudioForSilverlight_Title,
                        Description = Strings.NavigateToInstallVisualStudioForSilverlight_GoToDevelopment,
                        Command = new RelayCommand(delegate { HandleNavigateToInstallVisualStudioForSilverlight(); }, NavigateToInstallVisualStudioForSilverlight),
                    },
                    new DisplayableCommand()
                    {
                        DisplayName = Strings.Create_Wizard_ChooseInstalledSilverlightApps_Title,
                        Description = Strings.Create_Wizard_ChooseInstalledSilverlightApps_Description,
                        Command = new RelayCommand(delegate { HandleCreateWizardChooseInstalledSilverlightApps(); }, CanChooseInstalledSilverlightApps)
                    },
				}
			};
		}

        /// <summary>
        /// Creates the Windows Phone page.
        /// </summary>
        protected virtual WizardCommandsPageViewModel CreateWindowsPhonePage()
        {
            var page = new WizardCommandsPageViewModel()
            {
                DisplayName = Strings.Create_New_Windows_Phone_App_Title,
                ShowExpressEditionMessage = VisualStudioHelper.IsAnyInstalledVisualStudioExpress(),
            };

            // HasChildCommands is set before any child exists, because LoadDeviceCommands adds the
            // device entries later.
            var deployToPhoneCommand = new DisplayableCommand()
            {
                DisplayName = Strings.OpenApp_Title,
                Description = Strings.OpenApp_Description,
                Command = new RelayCommand(delegate { HandleNavigateToDeviceOption(); }, CanOpenAppFromDisk),
                HasChildCommands = true
            };
            
            // The call is async void and not awaited, so the page comes back at once and the
            // device list fills in as it loads. Failures are caught inside the method.
            LoadDeviceCommands(deployToPhoneCommand);

            page.Commands.Add(deployToPhoneCommand);

            return page;
        }

        /// <summary>
        /// Creates the Windows Store.
        /// </summary>
        protected virtual WizardCommandsPageViewModel CreateWindowsStorePage()
        {
            // The Windows Store page has no commands and does not set the Express edition message.
            return new WizardCommandsPageViewModel()
            {
                DisplayName = Strings.Create_New_Windows_Store_App_Title,                
            };
        }

        /// <summary>
        /// Creates the WPF page.
        /// </summary>
        protected virtual WizardCommandsPageViewModel CreateWpfPage()
        {
            return new WizardCommandsPageViewModel()
            {
                DisplayName = Strings.Wpf_App_Title,
                ShowExpressEditionMessage = VisualStudioHelper.IsAnyInstalledVisualStudioExpress(),
                Commands = 
				{
                    new DisplayableCommand()
                    {
                        DisplayName = Strings.Wpf_App_Active_Title,
                        Description = Strings.Wpf_App_Active_Description,
                        Command = new RelayCommand(delegate { HandleCreateActiveWpfApplication(); }, CanChooseActiveWpfApp)
                    },
				}
            };
        }

        /// <summary>
        /// Adds a child command for each available Windows Phone device to the given command.
        /// </summary>
        private async void LoadDeviceCommands(DisplayableCommand command)
        {
            try
            {
                // First throws if no WindowsPhoneManager was imported. The catch below turns that
                // into an error entry.
                var manager = this.AppManagers.OfType<WindowsPhoneManager>().First();
                // GetDevices runs on a task-pool thread so that the caller is not blocked while
                // devices are enumerated.
                var devices = await Task.Factory.StartNew(() => manager.GetDevices());
                // Physical devices sort with key 0 and emulators with key 1, then by display name.
                // For example, an emulator named "A" and a device named "Z" come out as "Z", then
                // "A".
                var sortedDevices = devices.OrderBy(d => d.IsEmulator ? 1 : 0).ThenBy(d => DisplayNames.GetDisplayName(d));
                var defaultDevice = manager.GetDefaultDevice();
                foreach (var device in sortedDevices)
                {
                    var deviceCommand = new DisplayableCommand()
                    {
                        DisplayName = DisplayNames.GetDisplayName(device),
                        IsDefaultCommand = device == defaultDevice
                    };
                    // The lambda captures this iteration's device and deviceCommand, so each entry
                    // passes its own device to HandleDeviceSelected.
                    deviceCommand.Command = new RelayCommand(d => HandleDeviceSelected(command, deviceCommand, manager, device), CanDeployToDevice);
                    command.ChildCommands.Add(deviceCommand);
                }
            }
            catch (Exception e)
            {
                // Any failure adds a single entry that shows the message. Its command can never
                // execute, because CanExecute always returns false.
                command.ChildCommands.Add(new DisplayableCommand()
                {
                    DisplayName = TextFormatter.Format(Strings.LoadDevices_Error, e.Message),
                    Command = new RelayCommand(d => { }, d => false)
                });
            }
        }
        #endregion

        #region Command Handlers

        /// <summary>
        /// Handles the create Silverlight app.
        /// </summary>
        private void SilverlightExecuted(object d)
        {
            NavigateToPage(this.CreateSilverlightPage());
        }

        /// <summary>
        /// Handles the create Windows Phone app.
        /// </summary>		
        private void WindowsPhoneExecuted(object d)
        {
            NavigateToPage(this.CreateWindowsPhonePage());
        }

        /// <summary>
        /// Handles the create Windows Store app.
        /// </summary>		
        private void WindowsStoreExecuted(object d)
        {
            NavigateToPage(this.CreateWindowsStorePage());
        }

        /// <summary>
        /// Handles the create WPF app.
        /// </summary>		
        private void WpfExecuted(object d)
        {
            NavigateToPage(this.CreateWpfPage());
        }

        /// <summary>
        /// Handles opening a Silverlight app from disk.
        /// </summary>
        private void HandleNavigateToInstallSilverlight()
        {
            this.OpenAppFromDisk(Platform.Silverlight);
        }

        /// <summary>
        /// Handles the navigate to install visual studio for Silverlight.
        /// </summary>
        private void HandleNavigateToInstallVisualStudioForSilverlight()
        {
            // The wizard closes before the browser is started.
            OnRequestClose(true);
            ProcessUtility.StartBrowser(null);
        }

        /// <summary>
        /// Handles opening a Windows Phone app from disk.
        /// </summary>
        private void HandleNavigateToDeviceOption()
        {
            OpenAppFromDisk(Platform.WindowsPhone);
        }

        /// <summary>
        /// Handles the create installed Silverlight app.
        /// </summary>		
        private void HandleCreateWizardChooseInstalledSilverlightApps()
        {
            // RefreshAsync is not awaited. The page is shown at once and its list loads after it.
            this.InstalledSilverlightAppListPage.RefreshAsync();
            NavigateToPage(this.InstalledSilverlightAppListPage);
        }		

        /// <summary>
        /// Handles the create active WPF app.
        /// </summary>		
        private void HandleCreateActiveWpfApplication()
        {
            // The same pattern as the Silverlight list: refresh starts, and navigation follows
            // without waiting for it.
            this.ActiveWpfAppListPage.RefreshAsync();
            NavigateToPage(this.ActiveWpfAppListPage);
        }

        /// <summary>
        /// Lets the user pick an app of the given platform on disk, loads and activates it.
        /// </summary>
        private async void OpenAppFromDisk(Platform platform)
        {
            // First throws InvalidOperationException when no imported manager has this platform.
            var manager = this.AppManagers.First(d => d.Platform == platform);
            var dialog = new OpenFileDialog()
            {
                Filter = manager.FileDialogFilter,
                Title = Strings.OpenApp_DialogTitle
            };
            // ShowDialog returns bool?, so both false and null count as a cancel, and the wizard
            // stays open.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // The wizard is closed before the file is loaded, so every error from here on is
            // reported through NotificationViewModel.
            OnRequestClose(true);
            // The using covers the await, so the monitor is disposed only after activation
            // finishes, fails or is cancelled.
            using (var monitor = this.DialogService.CreateTaskMonitor(Strings.ActivatingApp))
            {
                try
                {
                    var app = manager.LoadFromDisk(dialog.FileName);
                    // The same notification id is cleared here and used for the error below, so a
                    // fresh attempt removes the error left by an earlier failed one.
                    this.NotificationViewModel.ClearNotification(7);
                    await manager.ActivateAppAsync(app, true, monitor);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    // Any other failure, including one thrown by LoadFromDisk, becomes an error
                    // notification with the exception's message.
                    this.NotificationViewModel.AddNotification(7, NotificationStatus.Error, Strings.ActivateAppFailed, ExceptionHelper.GetErrorMessage(e));
                }
            }
        }
        #endregion

        #region Template
        /// <summary>
        /// Gets the first page to be displayed in the wizard.
        /// </summary>
        protected override WizardPageViewModel GetFirstPage()
        {                        
            var result = new WizardCommandsPageViewModel()
            {
                DisplayName = Strings.Create_Wizard_AvailablePlatforms_Title
            };
            // Keeps only managers that can process the current app, orders them by their Platform
            // value, and maps each one through the AppManager overload of CreateCommand. If none
            // qualify, the page has no commands.
            result.Commands.AddRange(this.AppManagers.Where(d => d.CanProcessCurrentApp).OrderBy(d => d.Platform).Select(CreateCommand));
            return result;
        }
        #endregion

        #region Command Helpers
        private DisplayableCommand CreateCommand(AppManager d)
        {
            // Adapts the Platform overload so that it can be passed to Select as a method group.
            return CreateCommand(d.Platform);
        }
        #endregion
    }
}
