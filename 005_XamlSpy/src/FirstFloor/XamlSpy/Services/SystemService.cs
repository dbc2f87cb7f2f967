using System;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// The inspector's "sys" service: a peer tells it that the settings it shares with the relay
    /// service (config.xml) changed, so that it reads them again.
    /// </summary>
    public class SystemService : RpcService
    {
        public event EventHandler ConfigChanged;

        public SystemService()
            : base("sys")
        {
        }

        public void OnConfigChanged()
        {
            var handler = this.ConfigChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
