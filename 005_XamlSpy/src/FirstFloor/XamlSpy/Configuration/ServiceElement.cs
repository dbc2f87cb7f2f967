using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FirstFloor.XamlSpy.Configuration
{
    public class ServiceElement
    {
        public ServiceElement()
        {
            Address = "127.0.0.1";
            Port = 4530;
            EnablePolicyServer = true;
            AllowRemoteConnections = false;

            // default password made of random digits
            var sb = new StringBuilder();
            var buffer = new byte[1];
            using (var rng = new RNGCryptoServiceProvider())
            {
                while (sb.Length < 5)
                {
                    rng.GetBytes(buffer);
                    // Bytes 250 to 255 are discarded, so each digit comes from 25 of the 250
                    // accepted values and all ten are equally likely. For example, byte 137
                    // appends '7' and byte 253 is skipped.
                    if (buffer[0] < 250)
                    {
                        sb.Append((char)('0' + buffer[0] % 10));
                    }
                }
            }
            Password = sb.ToString(0, 5);
        }

        public string Address { get; set; }

        public string PreferredNonLocalAddress { get; set; }

        public int Port { get; set; }

        public string Password { get; set; }

        public bool EnablePolicyServer { get; set; }

        public bool AllowRemoteConnections { get; set; }
    }
}
