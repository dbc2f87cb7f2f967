using System;
using FirstFloor.XamlSpy.Networking;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents a remote XAML Spy client.
    /// </summary>
    public class RemoteClient
    {
        private RpcClient rpcClient;

        /// <summary>
        /// Values are copied once at construction. Only IsConnected reads live through rpcClient.
        /// </summary>
        internal RemoteClient(ClientInfo remoteClientInfo, RpcClient rpcClient)
        {
            this.rpcClient = rpcClient;
            this.ClientId = remoteClientInfo.ClientId;
            this.ClientType = remoteClientInfo.ClientType;
            this.Name = remoteClientInfo.Name;
            this.Platform = remoteClientInfo.Platform;
            this.PlatformVersion = remoteClientInfo.PlatformVersion;
            this.AutomationId = remoteClientInfo.AutomationId;
            this.Tag = remoteClientInfo.Tag;
            this.RemoteEndPoint = remoteClientInfo.RemoteEndPoint;
            this.IsRemoteDevice = remoteClientInfo.IsRemoteDevice;

            if (remoteClientInfo.XamlSpyVersion != null)
            {
                // Version(string) throws on a malformed version string, so a bad value from the
                // peer fails construction.
                this.XamlSpyVersion = new Version(remoteClientInfo.XamlSpyVersion);
            }
            else
            {
                this.XamlSpyVersion = new Version(0, 0, 0, 0);
            }

            // A handle of zero or less leaves MainWindowHandle null.
            if (remoteClientInfo.MainWindowHandle > 0)
            {
                this.MainWindowHandle = new IntPtr(remoteClientInfo.MainWindowHandle);
            }
        }

        /// <summary>
        /// Gets the client ID.
        /// </summary>
        public Guid ClientId { get; private set; }

        /// <summary>
        /// Gets the remote client type.
        /// </summary>
        public ClientType ClientType { get; private set; }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the client platform.
        /// </summary>
        public Platform Platform { get; private set; }

        /// <summary>
        /// Gets the major platform version.
        /// </summary>
        public String PlatformVersion { get; private set; }

        /// <summary>
        /// Gets the application automation ID.
        /// </summary>
        public String AutomationId { get; private set; }

        /// <summary>
        /// Gets the application tag.
        /// </summary>
        public String Tag { get; private set; }

        /// <summary>
        /// Gets or sets the remote application's main window handle.
        /// </summary>
        public IntPtr? MainWindowHandle { get; set; }

        /// <summary>
        /// Gets the remote application's XAML Spy version.
        /// </summary>
        public Version XamlSpyVersion { get; private set; }

        /// <summary>
        /// Gets the remote endpoint.
        /// </summary>
        public String RemoteEndPoint { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is a remote device.
        /// </summary>
        public Boolean IsRemoteDevice { get; private set; }


        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        public Boolean IsConnected
        {
            // Reads the live connection state rather than a value captured at construction.
            get { return rpcClient.Connected; }
        }

        internal RpcClient RpcClient
        {
            get { return rpcClient; }
        }

        /// <summary>
        /// Invokes a remote method.
        /// </summary>
        public void InvokeAsync(String serviceName, String methodName, params Object[] args)
        {
            // Nothing is returned, so the caller cannot tell when or whether the call completed.
            rpcClient.InvokeAsync(serviceName, methodName, args);
        }

        /// <summary>
        /// Invokes a remote method and receives its return value
        /// </summary>
        public Task<TResult> InvokeAsync<TResult>(String serviceName, String methodName, params object[] args)
        {
            return rpcClient.InvokeAsync<TResult>(serviceName, methodName, args);
        }
    }
}
