namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Texts of the view models and nodes.
    /// </summary>
    internal static class Strings
    {
        public const string ActivateAppFailed = "Could not start the app. {0}";
        public const string ActivatingApp = "Starting the app";
        public const string AddFileExpressLimitationMessage = "Adding files is not available in this edition.";
        public const string AddFolderExpressLimitationMessage = "Adding folders is not available in this edition.";
        public const string ApplyCmdName = "Apply";
        public const string Apps_Attach = "Attach";
        public const string BackupExpressLimitationMessage = "Backing up storage is not available in this edition.";
        public const string Category_ObjectVisual = "Object";
        public const string ConnectionFailedMessage = "Could not connect to the XAML Spy service. {0}";
        public const string CopyExpressLimitationMessage = "Copying files is not available in this edition.";
        public const string Create_New_Silverlight_App_Title = "Silverlight app";
        public const string Create_New_Windows_Phone_App_Title = "Windows Phone app";
        public const string Create_New_Windows_Store_App_Title = "Windows Store app";
        public const string Create_Wizard_AvailablePlatforms_Title = "Choose the platform of the app";
        public const string Create_Wizard_ChooseInstalledSilverlightApps_Description = "Start one of the Silverlight apps installed on this computer.";
        public const string Create_Wizard_ChooseInstalledSilverlightApps_Title = "Installed app";
        public const string Create_Wizard_Title = "Add app";
        public const string CutExpressLimitationMessage = "Cutting files is not available in this edition.";
        public const string Description_LocalCommand = "The program that opens this file on this computer.";
        public const string EmptyTWindow = "The tree is empty.";
        public const string LoadDevices_Error = "Could not list the devices: {0}";
        public const string LoadingNodes = "Loading...";
        public const string NavigateToInstallVisualStudioForSilverlight_GoToDevelopment = "Build the app with XAML Spy in Visual Studio.";
        public const string NavigateToInstallVisualStudioForSilverlight_Title = "App in development";
        public const string NeedToAttachToApp = "Attach to the app to see this tree.";
        public const string NoAppsMessage = "No app is connected. Start an app that includes XAML Spy.";
        public const string OpenApp_Description = "Open an app file on this computer and start it.";
        public const string OpenApp_DialogTitle = "Open app";
        public const string OpenApp_Title = "App file";
        public const string OpenFolderExpressLimitationMessage = "Opening folders is not available in this edition.";
        public const string OpenFromEditorExpressLimitationMessage = "Opening files is not available in this edition.";
        public const string PasteExpressLimitationMessage = "Pasting files is not available in this edition.";
        public const string PropertyStateExtensionSpecification = "Type: {0}";
        public const string RemoveExpressLimitationMessage = "Deleting files is not available in this edition.";
        public const string RestoreExpressLimitationMessage = "Restoring storage is not available in this edition.";
        public const string SaveTargetDeviceFailed = "Could not save the device apps are deployed to. {0}";
        public const string Silverlight_App_Description = "An app that runs in the browser or out of it.";
        public const string WindowsPhone_App_Description = "An app that runs on a phone or its emulator.";
        public const string WindowsStore_App_Description = "An app of the Windows Store.";
        public const string Wpf_App_Active_Description = "Choose a WPF app that runs on this computer.";
        public const string Wpf_App_Active_PageTitle = "Running WPF apps";
        public const string Wpf_App_Active_Title = "Running app";
        public const string Wpf_App_Description = "A Windows desktop app.";
        public const string Wpf_App_Title = "WPF app";
    }

    /// <summary>
    /// Texts of the application's commands.
    /// </summary>
    internal static class ApplicationStrings
    {
        public const string AutomationInvokePatternInvokeError = "Could not invoke the element. {0}";
        public const string ShowOptionsError = "Could not show the options. {0}";
    }

    /// <summary>
    /// Texts of the automation nodes.
    /// </summary>
    internal static class ResourcesStrings
    {
        public const string SearchContractDisabledMessage = "The elements of a server application can't be read.";
        public const string VisualNodePropertyBoundingRectangleFormat = "{0},{1},{2},{3}";
    }

    /// <summary>
    /// The text of a value that can't be had.
    /// </summary>
    internal static class Unresolved
    {
        public const string Text = "(unresolved)";
    }

    /// <summary>
    /// Texts of the user interface section.
    /// </summary>
    internal static class CommonResources
    {
        public const string UserInterface = "user interface";
        public const string UserInterface_AccessError = "The elements of the app can't be read.";
        public const string UserInterface_AccessError_Hint = "Reload";
    }
}
