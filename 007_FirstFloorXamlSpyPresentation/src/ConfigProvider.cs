using System.ComponentModel.Composition;
using FirstFloor.XamlSpy.Configuration;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Gives the parts that import Config the settings the desktop shares with the relay service
    /// (config.xml), read once.
    /// </summary>
    public class ConfigProvider
    {
        private Config config;

        [Export]
        public Config Config
        {
            get { return this.config ?? (this.config = Configuration.Config.Load()); }
        }
    }
}
