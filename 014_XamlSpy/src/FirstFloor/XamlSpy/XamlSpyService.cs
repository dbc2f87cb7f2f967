/*
 * Connects this process as a client to a remote spy endpoint. StartService first forces
 * UiDispatcher's type initialization, then clears the message bar and pointer hint and registers
 * through ClientRegistration, unless in design mode or already registered. Address, port and
 * password come from the current XamlSpyServiceDescriptor when there is one, otherwise from this
 * object's properties; connection failures become message bar entries rather than exceptions.
 */
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
    public class XamlSpyService
    {
        string remoteAddress;
        int remotePort;
        string  remotePassword;

        /// <summary>
        /// Defaults are localhost and port 4530; the password stays null.
        /// </summary>
        public XamlSpyService()
        {
            RemoteAddress = "localhost";
            RemotePort = 4530;
        }

        public string RemoteAddress
        {
            get
            {
                return remoteAddress;
            }
            set
            {
                remoteAddress = value;
            }
        }

        public int RemotePort
        {
            get
            {
                return remotePort;
            }
            set
            {
                remotePort = value;
            }
        }

        public string Password
        {
            get
            {
                return remotePassword;
            }
            set
            {
                remotePassword = value;
            }
        }

        /// <summary>
        /// A failing UiDispatcher static initializer is reported here as InvalidOperationException,
        /// before any connection attempt.
        /// </summary>
        public void StartService()
        {
            try
            {
                // force the type to initialize at least one time
                UiDispatcher.ForceInitialize();
            }
            catch (TypeInitializationException)
            {
                throw new InvalidOperationException("All methods available via the RPC API must be located in the same assembly as the RpcServiceProvider.");
            }
            
            ConnectManual();
        }

        void ConnectManual()
        {
            ConnectTcpClient();
        }

        /// <summary>
        /// Unregisters through ClientRegistration.GetInstance, the same call the connect step
        /// registers with.
        /// </summary>
        public void StopService()
        {
            ClientRegistration.GetInstance().Unregister();
        }

        void ConnectTcpClient()
        {
            if (XmlAttributeValues.IsInDesignMode())
                return;

            PopupAdornerHost.GetDefault().GetMessageBar().ClearMessages();
            PopupAdornerHost.GetDefault().GetPointerHint().Reset();
            
            // An existing registration ends the attempt without registering again.
            if (ClientRegistration.GetInstance().IsRegistered())
            {
                return;
            }

            try
            {
                string address = this.RemoteAddress;
                int port = this.RemotePort;
                string password = this.Password;
                
                // A current descriptor overrides all three values, its pipe name standing in for
                // the address; if it gives port 5000, the default 4530 is never used.
                var sd = XamlSpyServiceDescriptor.CurrentInstance;
                if (sd != null)
                {
                    address = sd.FullPipeName;
                    port = sd.Port;
                    password = sd.Password;
                }

                if (address != null)
                    ClientRegistration.GetInstance().Register(address, port, password);
                else
                    PopupAdornerHost.GetDefault().GetMessageBar().AddMessage(Messages.ServiceNoRemoteAddress, true, new RelayCommand[0]);
            }
            catch (Exception ex)
            {
                // Rethrows nothing, so StartService returns normally even when registration
                // throws.
                PopupAdornerHost.GetDefault().GetMessageBar().AddMessage(string.Format(CultureInfo.InvariantCulture, Messages.ServiceExceptionOnTcpClientInitialize, ex.Message), true, new RelayCommand[0]);
            }
        }
    }
}
