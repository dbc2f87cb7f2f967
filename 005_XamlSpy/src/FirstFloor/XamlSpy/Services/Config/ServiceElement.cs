using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FirstFloor.XamlSpy.Services.Config
{
    public class ServiceElement
    {
        public ServiceElement()
        {
            Address = "0.0.0.0";
            Port = 4530;
            EnablePolicyServer = false;
            AllowRemoteConnections = true;

            // If reading the machine name throws, a fixed fallback name is used so a password can
            // still be built.
            string computerName;
            try
            {
                computerName = "XamlSpy" + Environment.MachineName.ToLowerInvariant();
            }
            catch (Exception)
            {
                computerName = "XamlSpyMono";
            }

            StringBuilder sb = new StringBuilder();
            // Walks the name backwards and writes each character's code modulo 99 as two digits,
            // so 'a' (97) gives "97" and 'z' (122) gives "23". The loop stops once there are six
            // digits, which is after three characters.
            foreach (char c in computerName.Reverse())
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:00}", c % 99);
                if (sb.Length > 5)
                {
                    break;
                }
            }

            // The seven-character prefix guarantees at least six digits, so taking the first five
            // cannot run past the end.
            Password = sb.ToString(0, 5);
        }

        private string _address;
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        private string _preferredPublicAddress;
        public string PreferredPublicAddress
        {
            get { return _preferredPublicAddress; }
            set { _preferredPublicAddress = value; }
        }

        private int _port;
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private bool _enablePolicyServer;
        public bool EnablePolicyServer
        {
            get { return _enablePolicyServer; }
            set { _enablePolicyServer = value; }
        }

        private bool _allowRemoteConnections;
        public bool AllowRemoteConnections
        {
            get { return _allowRemoteConnections; }
            set { _allowRemoteConnections = value; }
        }
    }
}
