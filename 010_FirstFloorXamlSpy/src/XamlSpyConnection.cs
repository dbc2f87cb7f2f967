using System;
using System.Globalization;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.UI;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Handles connections to the XAML Spy.
    /// </summary>
    public class XamlSpyConnection
    {
        /// <summary>
        /// Determines whether the connection has been opened since the last reconnection attempt.
        /// </summary>
        private bool openCompleted;

        /// <summary>
        /// Holds an instance of the remote client that communicates
        /// with the XAML Spy.
        /// </summary>
        private XamlSpyClient client;

        /// <summary>
        /// A single shared instance; all its members assume they run on the UI thread.
        /// </summary>
        private static XamlSpyConnection current = new XamlSpyConnection();

        /// <summary>
        /// Stores the last remote address. Used when connection is lost,
        /// and we try to reconnect.
        /// </summary>
        private string lastRemoteAddress;

        /// <summary>
        /// Stores the last remote port. Used when connection is lost,
        /// and we try to reconnect.
        /// </summary>
        private int lastRemotePort;

        private string lastPassword;

        private XamlSpyConnection()
        {
            this.client = new XamlSpyClient();
            this.client.Closed += OnClosed;
        }

        /// <summary>
        /// Gets the internal client for use by the inspector.
        /// </summary>
        internal XamlSpyClient Client
        {
            get { return this.client; }
        }

        /// <summary>
        /// Gets a value indicating if the XAML spy is already
        /// running and we have a connection to it.
        /// </summary>
        public bool Connected
        {
            get { return this.client.Connected; }
        }

        /// <summary>
        /// Attempts to re-connect to the server. This should not
        /// be performed if the client is already connected.
        /// </summary>
        internal void Reconnect()
        {
            // Does nothing until Open has been called at least once.
            if (this.lastRemoteAddress != null)
            {
                this.Open(this.lastRemoteAddress, this.lastRemotePort, this.lastPassword);
            }
        }

        /// <summary>
        /// Attempts to create a new connection with the service
        /// on the client.
        /// </summary>
        /// <param name="remoteAddress">
        /// Remote address where the XAML spy service is hosted.
        /// </param>
        /// <param name="remotePort">
        /// Port where the web service is hosted at the remote machine.
        /// </param>
        /// <param name="password">
        /// Optional password for the connection.
        /// </param>
        public void Open(string remoteAddress, int remotePort, string password)
        {
            ThreadHelper.CheckUIThread();

            // Keep the address so in case of lost connection we
            // can try to reconnect
            this.lastRemoteAddress = remoteAddress;
            this.lastRemotePort = remotePort;
            this.lastPassword = password;

            // Cleared before each attempt so OnClosed can tell a rejected handshake from a
            // connection lost later.
            this.openCompleted = false;

            // initiate the connection
            Task t = this.client.Connect(remoteAddress, remotePort, password);

            // handle completion
            t.ContinueWith(
                task =>  // UI thread
                {
                    // The continuation runs on the UI scheduler because it updates the overlays.
                    if (task.IsFaulted)
                    {
                        // failed to connect
                        string message = string.Format(CultureInfo.InvariantCulture, "Failed to connect to the XAML Spy Service ({0}:{1}). {2}", remoteAddress, remotePort, task.Exception.GetRootCause().Message);
                        VisualCues.Message.Show(message, true, Commands.Reconnect);
                    }
                    else
                    {
                        this.openCompleted = true;
                        VisualCues.Tab.IsError = false;
                    }
                },
                ThreadHelper.UIScheduler);
        }

        /// <summary>
        /// Closes the connection to the XAML Spy.
        /// </summary>
        public void Close()
        {
            ThreadHelper.CheckUIThread();
            this.client.Close();
        }

        /// <summary>
        /// Called when the connection to the XAML Spy is lost.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            string message = "Lost the XAML Spy connection.";
            // A close before the open completes is reported as a likely password problem.
            if (!this.openCompleted)
            {
                message = "Could not connect to the XAML Spy service, possibly due to an invalid password. Check the XAML Spy Service settings in XAML Spy.";
            }
            VisualCues.Message.Show(message, true, Commands.Reconnect);
        }

        public static XamlSpyConnection Current
        {
            get { return current; }
        }
    }
}
