using System.Net;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Config;

namespace FirstFloor.XamlSpy
{
    // The rest of 002's XamlSpyServiceSettings: only the build tasks read the settings from the config.
    public partial class XamlSpyServiceSettings
    {
        /// <summary>
        /// The settings an app of the given platform connects with, from the loaded config.
        /// </summary>
        internal static XamlSpyServiceSettings FromConfig(Platform platform)
        {
            return FromConfig(ServiceProvider.GetService<ConfigService>(), platform);
        }

        internal static XamlSpyServiceSettings FromConfig(ConfigService config, Platform platform)
        {
            ServiceElement service = config.Service;
            string address = service.Address;

            // A service that listens on every address is reached over loopback, except from a
            // phone, which is another device: that gets the preferred public address, or this host's name.
            if (address == IPAddress.Any.ToString() || address == IPAddress.IPv6Any.ToString())
            {
                address = platform == Platform.WindowsPhone
                    ? service.PreferredPublicAddress ?? Dns.GetHostName()
                    : IPAddress.Loopback.ToString();
            }
            return new XamlSpyServiceSettings(address, service.Port, service.Password);
        }
    }
}
