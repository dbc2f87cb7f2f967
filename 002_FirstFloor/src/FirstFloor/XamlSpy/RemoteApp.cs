using System;
using FirstFloor.XamlSpy.Networking;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides access to information about a remote application.
    /// </summary>
    public partial class RemoteApp
    {
        #region Fields

        private _App app;
        private Version platformVersion;
        private Version xamlSpyVersion;

        #endregion

        /// <summary>
        /// Pairs the _App description of an app with the RPC client used to reach it; both are
        /// required.
        /// </summary>
        internal RemoteApp(_App app, RpcClient rpcClient)
        {
            if (app == null)
                throw new ArgumentNullException("app");
            if (rpcClient == null)
                throw new ArgumentNullException("rpcClient");
            this.app = app;
            this.RpcClient = rpcClient;
        }

        /// <summary>
        /// Gets the application id.
        /// </summary>
        public Guid AppId
        {
            // The descriptive properties read through to the _App instance given at construction.
            get { return app.AppId; }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string Name
        {
            get { return app.Name; }
        }

        /// <summary>
        /// Gets the platform of the application.
        /// </summary>
        public Platform Platform
        {
            get { return app.Platform; }
        }

        /// <summary>
        /// Gets the subplatform of the application.
        /// </summary>
        public Platform? Subplatform
        {
            get { return app.Subplatform; }
        }

        /// <summary>
        /// Gets the platform version of the application.
        /// </summary>
        public Version PlatformVersion
        {
            get
            {
                // Parsed on first read and cached, so later changes to the _App string are not
                // seen.
                if (platformVersion == null)
                    platformVersion = ParseVersion(app.PlatformVersion);
                return platformVersion;
            }
        }

        /// <summary>
        /// Gets the inspector version of the application.
        /// </summary>
        public Version XamlSpyVersion
        {
            get
            {
                // Parsed once and cached in the same way as PlatformVersion.
                if (xamlSpyVersion == null)
                    xamlSpyVersion = ParseVersion(app.XamlSpyVersion);
                return xamlSpyVersion;
            }
        }

        private static Version ParseVersion(string version)
        {
            Version value;
            if (version == null || !Version.TryParse(version, out value))
                value = new Version(0, 0);
            return value;
        }

        /// <summary>
        /// Returns whether the application is running remotely on a remote device.
        /// </summary>
        public bool IsRemoteDevice
        {
            get { return app.IsRemoteDevice; }
        }

        /// <summary>
        /// Gets the end point used to connect to the application.
        /// </summary>
        public string EndPoint
        {
            get { return app.EndPoint; }
        }

        internal bool IsInspectable
        {
            get { return app.IsInspectable; }
        }

        /// <summary>
        /// Set only by the constructor, which rejects null.
        /// </summary>
        internal RpcClient RpcClient
        {
            get; private set; }

        public override string ToString()
        {
            // The display text comes entirely from the underlying _App.
            return app.ToString();
        }
    }
}
