/*
 * Keeps the running app in step with its configuration through MEF. Once the Config and
 * ExplorerViewModel imports are set, OnImportsSatisfied subscribes to the config's Loaded and
 * Saved events and to the local SystemService's ConfigChanged event. A load refreshes the
 * explorer's no-apps notification and pushes accent colour, font size and theme into
 * AppearanceManager. A save does the same, then builds one SelectionSettings from the highlight
 * and explorer options and sends it to each connected app node's UI service proxy in turn. A
 * ConfigChanged notice only asks Config to reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Proxy;

namespace FirstFloor.XamlSpy.Presentation
{
    [Export]
    public class ConfigMonitorViewModel : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// These are compared against Config.Mui.Theme, and any value other than DarkThemeName
        /// selects the light theme, including unknown or null names.
        /// </summary>
        public const string LightThemeName = "light";
        public const string DarkThemeName = "dark";

        private Config _config;
        private ExplorerViewModel _explorer;

        public ConfigMonitorViewModel()
        {
        }

        [Import]
        private Config Config
        {
            get { return _config; }
            set { _config = value; }
        }

        [Import]
        private ExplorerViewModel Explorer
        {
            get { return _explorer; }
            set { _explorer = value; }
        }

        /// <summary>
        /// MEF calls this after both imports are set, so Config and Explorer are available here;
        /// subscribing in the constructor would run before they are assigned.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.Config.Loaded += OnConfigLoaded;
            this.Config.Saved += OnConfigSaved;

            this.Explorer.GetLocalService<SystemService>().ConfigChanged += OnConfigChanged;
        }

        private void OnConfigLoaded(object sender, EventArgs e)
        {
            this.Explorer.UpdateNoAppsNotification();

            // update app appearance
            var mui = this.Config.Mui;
            AppearanceManager.Current.AccentColor = mui.AccentColor;
            // UseSmallFont maps true to Small and false to Large, so only two sizes are reachable
            // from the config.
            AppearanceManager.Current.FontSize = mui.UseSmallFont ? FontSize.Small : FontSize.Large;
            AppearanceManager.Current.ThemeSource = mui.Theme == DarkThemeName ? AppearanceManager.DarkThemeSource : AppearanceManager.LightThemeSource;
        }

        /// <summary>
        /// This is async void so it can be an event handler: whoever raises Saved does not wait for
        /// the proxy calls, and exceptions from them are swallowed below.
        /// </summary>
        private async void OnConfigSaved(object d, EventArgs e)
        {
            // local operations that should not delay this method
            this.OnConfigLoaded(d, e);

            var info = this.Config.Highlight;
            // This is built once and shared by every app, so all apps get identical settings;
            // Color is packed into an ARGB value with ToArgb.
            var settings = new SelectionSettings
                {
                    Animate = info.Animate,
                    BorderThickness = info.BorderThickness,
                    Color = info.Color.ToArgb(),
                    Fill = info.Fill,
                    SelectTemplatedParent = this.Config.Explorer.AutoSelectTemplatedParent,
                    ShowTooltip = info.Tooltip
                };

            // this might take a while...
            foreach (var a in ((IEnumerable)this.Explorer.RootNodes).OfType<ConnectedAppNode>())
            {
                // Apps are updated one after another, and a failure on one app does not stop the
                // loop because its exception is dropped and the next app is tried.
                var proxy = a.Client.GetUIServiceProxy();
                try
                {
                    await proxy.SetSelectionSettingsAsync(settings);
                }
                catch (Exception)
                {
                    // do nothing, we don't care
                }
            }
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // reload config from harddrive
            this.Config.Reload();
        }
    }
}
