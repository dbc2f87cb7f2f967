using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Config;
using FirstFloor.XamlSpy.VisualStudio.Commands;
using FirstFloor.XamlSpy.VisualStudio.Settings;
using OleMenuCommand = Microsoft.VisualStudio.Shell.OleMenuCommand;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    // the options page's own YesNo (009), not 005's of the enclosing namespace
    using YesNo = FirstFloor.XamlSpy.VisualStudio.Settings.YesNo;

    /// <summary>
    /// The Visual Studio package's rules that run without Visual Studio and WPF: the options page
    /// over config.xml (which these tests write and put back) and its address lists.
    /// </summary>
    [Collection("config.xml")]
    public class VisualStudioPackageTests : IDisposable
    {
        readonly string configFile = Path.Combine(FirstFloor.XamlSpy.IO.IOUtility.GetAppDataFolder(null), "config.xml");
        readonly string savedConfig;

        public VisualStudioPackageTests()
        {
            savedConfig = File.Exists(configFile) ? File.ReadAllText(configFile) : null;
        }

        public void Dispose()
        {
            if (savedConfig != null)
                File.WriteAllText(configFile, savedConfig);
            else
                File.Delete(configFile);
            ServiceProvider.GetService<ConfigService>().Load();
        }

        /// <summary>
        /// The shell's part of the page (DialogPage's constructor) needs Visual Studio: the page is
        /// made without it, and its own settings code runs as in the shell.
        /// </summary>
        static GeneralSettingsPage CreatePage()
        {
            return (GeneralSettingsPage)FormatterServices.GetUninitializedObject(typeof(GeneralSettingsPage));
        }

        [Theory]
        [InlineData(SelectionOptions.Stroke | SelectionOptions.Inverted, SelectionBorderThicknessConverter.ThickBorder, YesNo.No, YesNo.No)]
        [InlineData(SelectionOptions.Stroke | SelectionOptions.Fill | SelectionOptions.Tooltip, SelectionBorderThicknessConverter.ThinBorder, YesNo.Yes, YesNo.Yes)]
        [InlineData(SelectionOptions.Inverted | SelectionOptions.Animate, SelectionBorderThicknessConverter.NoBorder, YesNo.No, YesNo.No)]
        public void OptionsPageShowsTheSavedSettings(SelectionOptions options, string thickness, YesNo fill, YesNo tooltip)
        {
            // (The page's save path shows WPF message boxes, which Mono can't load.)
            var config = ServiceProvider.GetService<ConfigService>();
            config.Load();
            // The page maps the stored address to one of the host's: the first of the list here.
            config.Service.Address = HostAddress.GetAllAddresses()[0].Address;
            config.Selection.Options = options;
            Exception error;
            Assert.True(config.TrySave(out error));

            var page = CreatePage();
            page.LoadSettingsFromStorage();

            Assert.Same(HostAddress.GetAllAddresses()[0], page.ServiceAddress);
            Assert.Equal(thickness, page.SelectionBorderThickness);
            Assert.Equal(fill, page.SelectionFill);
            Assert.Equal(tooltip, page.SelectionTooltip);
            Assert.Equal(options.HasFlag(SelectionOptions.Animate) ? YesNo.Yes : YesNo.No, page.SelectionAnimate);
            Assert.Equal("unlicensed", page.License.ToString());
        }

        [Fact]
        public void OptionsPageRefusesAnInvalidPort()
        {
            var page = CreatePage();

            Assert.Throws<ArgumentException>(() => page.ServicePort = 0);
            Assert.Throws<ArgumentException>(() => page.ServicePort = 65536);
            page.ServicePort = 65535;
            Assert.Equal(65535, page.ServicePort);
        }

        [Fact]
        public void AddressConvertersListTheHostsAddressesByDisplayName()
        {
            var converter = new HostAddressConverter();
            var all = HostAddress.GetAllAddresses();

            Assert.True(converter.GetStandardValuesExclusive(null));
            Assert.Equal(all, Enumerable.Cast<HostAddress>(converter.GetStandardValues(null)));
            foreach (var address in all)
            {
                var text = converter.ConvertTo(null, null, address, typeof(string));
                Assert.Equal(address.DisplayName, text);
                Assert.Same(address, converter.ConvertFrom(null, null, text));
            }
            Assert.Null(converter.ConvertFrom(null, null, "no such address"));

            // The public list is the host's own interfaces, after the two fixed local entries.
            var publicAddresses = Enumerable.Cast<HostAddress>(new PublicHostAddressConverter().GetStandardValues(null)).ToArray();
            Assert.Equal(all.Skip(2), publicAddresses);
            Assert.Equal(NetworkingUtility.GetAddresses(), publicAddresses.Select(a => a.Address));
        }

        [Fact]
        public void MenuCommandsToggleTheViewModelAndShowItsState()
        {
            var members = new MembersViewModel();
            var sort = new SortMembersAlphabeticalCommand(members);
            var attached = new ToggleAttachedPropertiesCommand(members);
            var menu = (OleMenuCommand)sort.GetMenuCommand();

            Assert.Same(menu, sort.GetMenuCommand());
            Assert.True(sort.IsVisible);
            Assert.True(sort.IsValidForToolWindow("XamlSpy Properties"));
            Assert.False(new ShowXamlSpyVisualizerCommand().IsValidForToolWindow("XamlSpy Properties"));

            menu.Invoke();
            Assert.True(members.IsAlphabetical);
            Assert.True(members.IncludeAttached);
            // The shell asks for the state before it shows the command.
            var status = menu.OleStatus;
            Assert.True(menu.Checked);
            Assert.True(menu.Enabled);

            attached.GetMenuCommand().Invoke();
            Assert.False(members.IncludeAttached);
            menu.Invoke();
            status = menu.OleStatus;
            Assert.False(members.IsAlphabetical);
            Assert.False(menu.Checked);
        }
    }
}
