using System;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The agent's start settings, as written by the build: "address|port|password", optionally
    /// followed by "|True" or "|False" for rendering the cues in a popup (the default is True).
    /// </summary>
    public class XamlSpySettings
    {
        public XamlSpySettings(string address, int port, string password, bool renderCuesInPopup)
        {
            this.Address = address;
            this.Port = port;
            this.Password = password;
            this.RenderCuesInPopup = renderCuesInPopup;
        }

        public string Address { get; private set; }
        public int Port { get; private set; }
        public string Password { get; private set; }
        public bool RenderCuesInPopup { get; private set; }

        public static bool TryParse(string value, out XamlSpySettings result)
        {
            result = null;
            if (value == null)
            {
                return false;
            }

            var parts = value.Split('|');
            int port;
            bool renderCuesInPopup = true;
            if ((parts.Length != 3 && parts.Length != 4)
                || !Int32.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out port)
                || (parts.Length == 4 && !Boolean.TryParse(parts[3], out renderCuesInPopup)))
            {
                return false;
            }

            result = new XamlSpySettings(parts[0], port, parts[2], renderCuesInPopup);
            return true;
        }
    }
}
