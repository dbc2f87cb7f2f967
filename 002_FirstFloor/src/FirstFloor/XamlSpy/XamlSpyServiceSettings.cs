/*
 * Holds the address, port and password used to connect to the inspector service. It converts them
 * to and from a single pipe-separated string, which the attached settings property parses.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides access to inspector service settings. This class is immutable.
    /// </summary>
    public partial class XamlSpyServiceSettings
    {
        public XamlSpyServiceSettings(string address, int port, string password)
        {
            this.Address = address;
            this.Port = port;
            this.Password = password;
        }

        public string Address { get; private set; }
        public int Port { get; private set; }
        public string Password { get; private set; }

        public override string ToString()
        {
            return Address + "|" + Port + "|" + Password;
        }

        public static bool TryParse(string value, out XamlSpyServiceSettings result)
        {
            if (value != null)
            {
                var parts = value.Split('|');
                // Exactly three fields are required, so a '|' inside the address or the password
                // makes parsing fail.
                if (parts.Length == 3)
                {
                    int port;
                    // For example "a|80|b" gives address a, port 80 and password b, while a
                    // non-numeric port fails.
                    if (Int32.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    {
                        result = new XamlSpyServiceSettings(parts[0], port, parts[2]);
                        return true;
                    }
                }
            }
            result = null;
            return false;
        }
    }
}
