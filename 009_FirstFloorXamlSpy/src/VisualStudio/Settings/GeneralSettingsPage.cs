/*
 * Backs an options page whose properties mirror settings held by ConfigService and by the license
 * store. LoadSettingsFromStorage reloads the config and copies it into the page through
 * ResetConfigSensitiveSettings, turning booleans into YesNo and selection flags into a border
 * thickness string. SaveSettingsToStorage works the other way: it saves the license first when it
 * was replaced, then writes every mapped property back and calls TrySave. Whenever ConfigService
 * raises Saved, including after this page's own save, the page resets and re-reads from it. A
 * successful save that changes the service address, port, password, policy server or remote access
 * setting offers to restart the service.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using FirstFloor.XamlSpy.HostServices;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Config;
using Enum = System.Enum;
using ServiceProvider = FirstFloor.XamlSpy.Services.ServiceProvider;

namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    /// <summary>
    /// Represents the Tools -&gt; Options -&gt; XAML Spy -&gt; General page of Visual Studio.
    /// </summary>
    /// <remarks>
    /// When a VSPackage provides an implementation of DialogPage, the default Visual Studio Options dialog box responds by:
    /// - Creating an instance of the DialogPage derived class when a user first selects a child node.
    /// - Creating a new window that hosts the child node.
    /// - Calling the Activate method.
    /// - Adding the user control to the Components collection.
    /// - Calling the switch to user interface thread
    /// - Calling the the DialogPage.LoadSettingsFromStorage passing the DialogPage object implementation.
    /// - Making the control visible.
    /// 
    /// When the user clicks the OK button of the dialog box the DialogPage.ApplyChanges is called and the code that processes
    /// the click ensures that the page settings are saved to the user registry hive.When the user clicks the Cancel button,
    /// the DialogPage properties are restored to their former values.
    /// </remarks>
    public partial class GeneralSettingsPage : DialogPage
    {
        /// <summary>
        /// The border thickness of a selection drawn without an outline.
        /// </summary>
        public const string DefaultSelectionBorderThickness = SelectionBorderThicknessConverter.NoBorder;

        private int servicePort;
        /// <summary>
        /// Wraps the LicenseStore contents read in LoadSettingsFromStorage. Replacing it through
        /// the License property marks isLicenseDirty.
        /// </summary>
        private LicenseSettings license;
        /// <summary>
        /// Becomes true only when License is assigned a different instance. It is cleared on load
        /// and after a successful license save, and SaveSettingsToStorage writes the license only
        /// while it is true.
        /// </summary>
        private bool isLicenseDirty;
        private HostAddress serviceAddress;
        private HostAddress servicePreferredPublicAddress;
        private string servicePassword;
        private YesNo enablePolicyServer;
        private YesNo enableRemoteDebugging;
        private YesNo checkForUpdates;
        private YesNo isCeipEnabled;
        private YesNo autoGotoSource;
        private YesNo autoCollapseAll;
        private YesNo autoSelectTemplatedParent;
        private YesNo showNoAppsMessage;
        private YesNo selectionAnimate;
        private string selectionBorderThickness;
        private YesNo selectionFill;
        private YesNo selectionTooltip;
        private YesNo generateSourceCodeLineInfo;
        private YesNo renderCuesInPopup;

        #region Ctors

        /// <summary>
        /// Initializes a new <see cref="GeneralSettingsPage"/>.
        /// </summary>
        public GeneralSettingsPage()
        {
            ServiceProvider.GetService<ConfigService>().Saved += (sender, args) =>
            {
                // ResetSettings runs first, so the config values copied on the next line overwrite
                // whatever it sets.
                this.ResetSettings();
                // The sender is cast back to ConfigService and used as the source, so the page
                // re-reads the instance that just saved.
                this.ResetConfigSensitiveSettings((ConfigService)sender);
            };
        }

        /// <summary>
        /// Copies the current config into the page properties through their setters and leaves
        /// License and isLicenseDirty alone. Booleans become (YesNo)1 or (YesNo)0, which
        /// SaveSettingsToStorage reads back by comparing with YesNo.Yes, so the round trip depends
        /// on YesNo.Yes being 1.
        /// </summary>
        private void ResetConfigSensitiveSettings(ConfigService service)
        {
            // Service settings
            this.ServiceAddress = HostAddress.FromAddress(service.Service.Address);

            // Checking first avoids the ArgumentException the ServicePort setter throws for an
            // invalid port. A bad stored port leaves ServicePort unchanged, which is 0 on a fresh
            // page.
            if (NetworkingUtility.IsValidPort(service.Service.Port))
            {
                this.ServicePort = service.Service.Port;
            }

            // The password and both addresses are copied without any check;
            // HostAddress.FromAddress builds the page-side address objects.
            this.ServicePassword = service.Service.Password;
            // SaveSettingsToStorage accepts this property being null and then stores null.
            this.ServicePreferredPublicAddress = HostAddress.FromAddress(service.Service.PreferredPublicAddress);
            this.EnablePolicyServer = (YesNo)(service.Service.EnablePolicyServer ? 1 : 0);
            // The page's remote debugging option maps to AllowRemoteConnections in the config, and
            // it is saved back to that same field.
            this.EnableRemoteDebugging = (YesNo)(service.Service.AllowRemoteConnections ? 1 : 0);

            // Explorer settings
            this.AutoCollapseAll = (YesNo)(service.Explorer.AutoCollapseAll ? 1 : 0);
            // Each Explorer flag maps to one ConfigService.Explorer boolean, and none of them
            // counts toward the restart check on save.
            this.AutoGotoSource = (YesNo)(service.Explorer.AutoGotoSource ? 1 : 0);
            this.AutoSelectTemplatedParent = (YesNo)(service.Explorer.AutoSelectTemplatedParent ? 1 : 0);
            this.ShowNoAppsMessage = (YesNo)(service.Explorer.ShowNoAppsMessage ? 1 : 0);

            // Misc settings
            this.CheckForUpdates = (YesNo)(service.General.CheckForUpdates ? 1 : 0);
            // The page property is backed by the field generateSourceCodeLineInfo but keeps the
            // config's name.
            this.GenerateXamlSourceCodeLineInfo = (YesNo)(service.General.GenerateXamlSourceCodeLineInfo ? 1 : 0);
            this.RenderCuesInPopup = (YesNo)(service.General.RenderCuesInPopup ? 1 : 0);

            // Selection settings
            this.SelectionAnimate = (YesNo)(service.Selection.HasOption(SelectionOptions.Animate) ? 1 : 0);
            // Without the Stroke option the default thickness applies; Stroke alone selects
            // Values[1], and Stroke with Inverted (the agent's thick stroke) selects Values[0].
            this.SelectionBorderThickness = DefaultSelectionBorderThickness;

            if (service.Selection.HasOption(SelectionOptions.Stroke))
            {
                this.SelectionBorderThickness = SelectionBorderThicknessConverter.Values[1];

                // Inverted is only looked at when Stroke is set, so Inverted without Stroke still
                // gives DefaultSelectionBorderThickness.
                if (service.Selection.HasOption(SelectionOptions.Inverted))
                {
                    this.SelectionBorderThickness = SelectionBorderThicknessConverter.Values[0];
                }
            }

            // Fill and Tooltip don't depend on the stroke options and map directly to YesNo.
            this.SelectionFill = (YesNo)(service.Selection.HasOption(SelectionOptions.Fill) ? 1 : 0);
            this.SelectionTooltip = (YesNo)(service.Selection.HasOption(SelectionOptions.Tooltip) ? 1 : 0);
        }

        #endregion

        #region Load/Save settings

        /// <summary>
        /// The config is reloaded from storage before it is copied, so the page shows what is saved
        /// now and not any earlier unsaved edits.
        /// </summary>
        public override void LoadSettingsFromStorage()
        {
            ConfigService svc = ServiceProvider.GetService<ConfigService>();
            svc.Load();

            // The license is read from LicenseStore and assigned to the field directly, so the
            // License setter doesn't mark it dirty.
            LicenseStore license = LicenseStore.Retrieve();
            this.license = new LicenseSettings(license);

            this.ResetConfigSensitiveSettings(svc);
            // The dirty flag is cleared last, so a flag left over from an earlier edit doesn't
            // make the next save write the license.
            this.isLicenseDirty = false;
        }

        /// <summary>
        /// Saves in a fixed order: the license if it was replaced, then all config properties, then
        /// TrySave, then an optional service restart. A failed license save is reported but doesn't
        /// stop the config save.
        /// </summary>
        public override void SaveSettingsToStorage()
        {
            // Save license
            if (this.isLicenseDirty)
            {
                // errorMessage stays null on success. The dialog is shown after the try/catch only
                // when a message was captured.
                string errorMessage = null;

                try
                {
                    this.License.GetLicense().SaveExternal();
                    // The flag is cleared only after SaveExternal returns, so a failed save keeps
                    // the license dirty and the next save tries again.
                    this.isLicenseDirty = false;
                    // Listeners hear about the new license only after it was saved.
                    LicenseNotifier.OnLicenseChanged();
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                }

                // Report save error
                if (errorMessage != null)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, Resources.ErrorLoading, errorMessage);
                    // The error dialog is shown through the Visual Studio shell obtained from
                    // SVsUIShell.
                    DialogService.ShowMessage((IVsUIShell)this.GetService(typeof(SVsUIShell)), message, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Save service settings
            ConfigService service = ServiceProvider.GetService<ConfigService>();

            // Computed before the assignments below, since after them every comparison would be
            // equal. Only these five service values count: changing the port from 4530 to 4531
            // makes it true, while changing only the preferred public address or any explorer,
            // misc or selection option leaves it false.
            bool restartRequired = service.Service.Address != this.ServiceAddress.Address ||
                                   service.Service.Port != this.ServicePort ||
                                   service.Service.AllowRemoteConnections != (this.EnableRemoteDebugging == YesNo.Yes) ||
                                   service.Service.EnablePolicyServer != (this.EnablePolicyServer == YesNo.Yes) ||
                                   service.Service.Password != this.ServicePassword;

            // ServiceAddress is dereferenced without a null check, so it must hold a value by the
            // time settings are saved.
            service.Service.Address = this.ServiceAddress.Address;
            service.Service.Port = this.ServicePort;
            service.Service.Password = this.ServicePassword;
            // A null preferred address is stored as null rather than dereferenced.
            service.Service.PreferredPublicAddress = this.ServicePreferredPublicAddress != null ? this.ServicePreferredPublicAddress.Address : null;
            service.Service.EnablePolicyServer = this.EnablePolicyServer == YesNo.Yes;
            service.Service.AllowRemoteConnections = this.EnableRemoteDebugging == YesNo.Yes;

            // Explorer settings
            service.Explorer.AutoCollapseAll = this.AutoCollapseAll == YesNo.Yes;
            service.Explorer.AutoGotoSource = this.AutoGotoSource == YesNo.Yes;
            service.Explorer.AutoSelectTemplatedParent = this.AutoSelectTemplatedParent == YesNo.Yes;
            service.Explorer.ShowNoAppsMessage = this.ShowNoAppsMessage == YesNo.Yes;

            // Misc
            service.General.CheckForUpdates = this.CheckForUpdates == YesNo.Yes;
            service.General.GenerateXamlSourceCodeLineInfo = this.GenerateXamlSourceCodeLineInfo == YesNo.Yes;
            service.General.RenderCuesInPopup = this.RenderCuesInPopup == YesNo.Yes;

            // Selection
            service.Selection.SetOption(SelectionOptions.Animate, this.SelectionAnimate == YesNo.Yes);
            // The default thickness means no stroke; Values[0] additionally sets Inverted. This must
            // stay the reverse of the mapping in ResetConfigSensitiveSettings.
            service.Selection.SetOption(SelectionOptions.Stroke, this.SelectionBorderThickness != DefaultSelectionBorderThickness);
            // For example, Values[1] turns Stroke on and Inverted off, Values[0] turns both on,
            // and the default thickness turns both off.
            service.Selection.SetOption(SelectionOptions.Inverted, this.SelectionBorderThickness == SelectionBorderThicknessConverter.Values[0]);
            service.Selection.SetOption(SelectionOptions.Fill, this.SelectionFill == YesNo.Yes);
            service.Selection.SetOption(SelectionOptions.Tooltip, this.SelectionTooltip == YesNo.Yes);

            // Save the settings to disk
            Exception error;

            // TrySave reports failure through error instead of throwing. On failure the root cause
            // is shown and the method returns, so no restart is offered for settings that weren't
            // written.
            if (!service.TrySave(out error))
            {
                string message = string.Format(CultureInfo.InvariantCulture, Resources.GeneralSettingsPage_SaveSettingsToStorage_ErrorSaving, error.GetRootCauseMessage());
                DialogService.ShowMessage((IVsUIShell)this.GetService(typeof(SVsUIShell)), message, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Wait for actual change before suggesting restart
            if (restartRequired)
            {
                // The shell is fetched once here and captured by the fault continuation below,
                // which may run after this method has returned.
                var uiShell = (IVsUIShell)this.GetService(typeof(SVsUIShell));
                // Any answer but OK leaves the new settings saved while the running service is not
                // restarted.
                if (DialogService.ShowMessage(uiShell, Resources.SettingsChangedRestartService, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                {
                    return;
                }

                // StopAndRestart runs on a pool thread through Task.Factory.StartNew, so this
                // method returns without waiting for the restart.
                Task task = Task.Factory.StartNew(() => service.StopAndRestart());

                // OnlyOnFaulted runs the continuation only when the restart threw, and
                // ThreadHelper.UIScheduler puts the error dialog on the UI thread. A successful
                // restart shows nothing.
                task.ContinueWith(t => DialogService.ShowMessage(uiShell, t.Exception.GetRootCauseMessage(), MessageBoxButton.OK, MessageBoxImage.Error),
                                  CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, ThreadHelper.UIScheduler);
            }
        }

        #endregion

        #region Properties 

        /// <summary>
        /// Edited as a dropdown of the addresses that HostAddressConverter lists. A change counts
        /// toward the restart prompt on save.
        /// </summary>
        [Category("XAML Spy Service")]
        [DisplayName("Address")]
        [Description("The address the XAML Spy Service is listening on (requires a XAML Spy Service restart).")]
        [TypeConverter(typeof(HostAddressConverter))]
        [PropertyPageTypeConverter(typeof(HostAddressConverter))]
        [DefaultValue("Any")]
        public HostAddress ServiceAddress
        {
            get
            {
                return this.serviceAddress;
            }

            set
            {
                this.serviceAddress = value;
            }
        }

        /// <summary>
        /// May be null. TypeConverter is PublicHostAddressConverter while the property page uses
        /// HostAddressConverter. A change here never triggers the restart prompt.
        /// </summary>
        [Category("XAML Spy Service")]
        [DisplayName("Preferred public address")]
        [Description("Specifies the preferred public service address.")]
        [TypeConverter(typeof(PublicHostAddressConverter))]
        [PropertyPageTypeConverter(typeof(HostAddressConverter))]
        public HostAddress ServicePreferredPublicAddress
        {
            get
            {
                return this.servicePreferredPublicAddress;
            }

            set
            {
                this.servicePreferredPublicAddress = value;
            }
        }

        [Category("XAML Spy Service")]
        [DisplayName("Port")]
        [Description("Specifies the TCP port the service is listening on (requires a XAML Spy Service restart).")]
        [DefaultValue(4530)]
        public int ServicePort
        {
            get
            {
                return this.servicePort;
            }

            set
            {
                // NetworkingUtility.IsValidPort decides the accepted range. A rejected value
                // throws and leaves the stored port unchanged, which is why
                // ResetConfigSensitiveSettings checks before assigning.
                if (!NetworkingUtility.IsValidPort(value))
                {
                    throw new ArgumentException(Resources.InvalidServicePortMessage);
                }

                this.servicePort = value;
            }
        }

        /// <summary>
        /// PasswordPropertyText masks the value in the property grid. SaveSettingsToStorage
        /// compares it with the stored password, so a change triggers the restart prompt.
        /// </summary>
        [Category("XAML Spy Service")]
        [DisplayName("Password")]
        [Description("Specifies the password required to connect to the service.")]
        [PasswordPropertyText(true)]
        public string ServicePassword
        {
            get
            {
                return this.servicePassword;
            }

            set
            {
                this.servicePassword = value;
            }
        }

        /// <summary>
        /// Saved to Service.EnablePolicyServer, and a change counts toward restartRequired.
        /// </summary>
        [Category("XAML Spy Service")]
        [DisplayName("Enable policy server")]
        [Description("Enables the policy server required for sandboxed Silverlight apps (requires a XAML Spy Service restart).")]
        [DefaultValue(YesNo.No)]
        public YesNo EnablePolicyServer
        {
            get
            {
                return this.enablePolicyServer;
            }

            set
            {
                this.enablePolicyServer = value;
            }
        }

        /// <summary>
        /// Stored as Service.AllowRemoteConnections, and a change counts toward restartRequired.
        /// </summary>
        [Category("XAML Spy Service")]
        [DisplayName("Enable remote debugging")]
        [Description("Allow apps running on remote devices to connect (requires a XAML Spy Service restart).")]
        [DefaultValue(YesNo.Yes)]
        public YesNo EnableRemoteDebugging
        {
            get
            {
                return this.enableRemoteDebugging;
            }

            set
            {
                this.enableRemoteDebugging = value;
            }
        }

        /// <summary>
        /// Edited through LicenseSettingsEditor and shown as expandable in the property page.
        /// SaveSettingsToStorage writes the license only when a new LicenseSettings instance was
        /// assigned here.
        /// </summary>
        [Category("Common")]
        [DisplayName("License")]
        [Description("Your XAML Spy license key. The license.xml file is delivered as email attachment once your purchase is approved.")]
        [PropertyPageTypeConverter(typeof(ExpandableObjectConverter))]
        [Editor(typeof(LicenseSettingsEditor), typeof(UITypeEditor))]
        public LicenseSettings License
        {
            get
            {
                return this.license;
            }

            set
            {
                // Compares references, so reassigning the same instance, or changing values inside
                // it, doesn't set isLicenseDirty.
                if (!ReferenceEquals(this.license, value))
                {
                    this.license = value;
                    this.isLicenseDirty = true;
                }
            }
        }

        /// <summary>
        /// This and the three Explorer properties below are plain YesNo fields copied to and from
        /// ConfigService.Explorer.
        /// </summary>
        [Category("Explorer")]
        [DisplayName("Auto go to source")]
        [Description("Automatically open and navigate to the source when an element is selected using Ctrl+Shift mouse hover in the app (requires the element to have source info).")]
        [DefaultValue(YesNo.Yes)]
        public YesNo AutoGotoSource
        {
            get
            {
                return this.autoGotoSource;
            }

            set
            {
                this.autoGotoSource = value;
            }
        }

        [Category("Explorer")]
        [DisplayName("Auto collapse all")]
        [Description("Automatically collapses all other elements when an element is selected using Ctrl+Shift mouse hover in the app.")]
        [DefaultValue(YesNo.Yes)]
        public YesNo AutoCollapseAll
        {
            get
            {
                return this.autoCollapseAll;
            }

            set
            {
                this.autoCollapseAll = value;
            }
        }

        [Category("Explorer")]
        [DisplayName("Auto select TemplatedParent")]
        [Description("Automatically selects the TemplatedParent visual during element selection using Ctrl+Shift mouse hover in the app.\r\n\r\nA TemplatedParent is the visual that the template is applied to. When a visual does not have a TemplatedVisual, the visual itself is selected.")]
        [DefaultValue(YesNo.No)]
        public YesNo AutoSelectTemplatedParent
        {
            get
            {
                return this.autoSelectTemplatedParent;
            }

            set
            {
                this.autoSelectTemplatedParent = value;
            }
        }

        [Category("Explorer")]
        [DisplayName("Show no-apps message")]
        [Description("Whether or not to display a notification message when no apps are found.")]
        [DefaultValue(YesNo.Yes)]
        public YesNo ShowNoAppsMessage
        {
            get
            {
                return this.showNoAppsMessage;
            }

            set
            {
                this.showNoAppsMessage = value;
            }
        }

        /// <summary>
        /// Selection properties map to SelectionOptions flags: Animate, Fill and Tooltip use one
        /// flag each, and the border thickness uses two.
        /// </summary>
        [Category("Selection")]
        [DisplayName("Animate")]
        [Description("Determines whether to animate the selection shape.")]
        [DefaultValue(YesNo.No)]
        public YesNo SelectionAnimate
        {
            get
            {
                return this.selectionAnimate;
            }

            set
            {
                this.selectionAnimate = value;
            }
        }

        /// <summary>
        /// Any string other than DefaultSelectionBorderThickness or Values[0] is saved as Stroke
        /// alone, so reloading turns it into Values[1].
        /// </summary>
        [Category("Selection")]
        [DisplayName("Border thickness")]
        [Description("Specifies the thickness of the selection border.")]
        [TypeConverter(typeof(SelectionBorderThicknessConverter))]
        [PropertyPageTypeConverter(typeof(SelectionBorderThicknessConverter))]
        [DefaultValue("Thick")]
        public string SelectionBorderThickness
        {
            get
            {
                return this.selectionBorderThickness;
            }

            set
            {
                this.selectionBorderThickness = value;
            }
        }

        [Category("Selection")]
        [DisplayName("Fill")]
        [Description("Determines whether to fill the selection shape with a semi-transparent color.")]
        [DefaultValue(YesNo.No)]
        public YesNo SelectionFill
        {
            get
            {
                return this.selectionFill;
            }

            set
            {
                this.selectionFill = value;
            }
        }

        [Category("Selection")]
        [DisplayName("Show tooltip")]
        [Description("Determines whether to show a tooltip with additional info about the selected visual.")]
        [DefaultValue(YesNo.Yes)]
        public YesNo SelectionTooltip
        {
            get
            {
                return this.selectionTooltip;
            }

            set
            {
                this.selectionTooltip = value;
            }
        }

        /// <summary>
        /// Copied to and from ConfigService.General.CheckForUpdates.
        /// </summary>
        [Category("Misc")]
        [DisplayName("Check for updates")]
        [Description("Determines whether to check for software updates on start")]
        [DefaultValue(YesNo.Yes)]
        public YesNo CheckForUpdates
        {
            get
            {
                return this.checkForUpdates;
            }

            set
            {
                this.checkForUpdates = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides it from the grid, and neither LoadSettingsFromStorage nor
        /// SaveSettingsToStorage reads or writes it.
        /// </summary>
        [Category("Common")]
        [DisplayName("Join CEIP")]
        [Description("Participate in the Customer Experience Improvement Program (CEIP). CEIP collects information about how XAML Spy is used. Mandatory for Express and Evaluation editions.")]
        [DefaultValue(YesNo.Yes)]
        [Browsable(false)]
        public YesNo IsCeipEnabled
        {
            get
            {
                return this.isCeipEnabled;
            }

            set
            {
                this.isCeipEnabled = value;
            }
        }

        /// <summary>
        /// Backed by the field generateSourceCodeLineInfo and stored in
        /// ConfigService.General.GenerateXamlSourceCodeLineInfo.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Generate XAML source line info")]
        [Description("Determines whether to generate source code line info when decorating XAML files.")]
        [DefaultValue(YesNo.Yes)]
        public YesNo GenerateXamlSourceCodeLineInfo
        {
            get
            {
                return this.generateSourceCodeLineInfo;
            }

            set
            {
                this.generateSourceCodeLineInfo = value;
            }
        }

        /// <summary>
        /// Stored in ConfigService.General.RenderCuesInPopup. Like the other Misc and Advanced
        /// values, it doesn't affect restartRequired.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("Render visual cues in popup")]
        [Description("Determines whether to render visual cues in a popup visual. This setting applies to WPF apps only.")]
        [DefaultValue(YesNo.Yes)]
        public YesNo RenderCuesInPopup
        {
            get
            {
                return this.renderCuesInPopup;
            }

            set
            {
                this.renderCuesInPopup = value;
            }
        }

        #endregion
    }
}
