/*
 * Wraps an XamlSpyServer in the Windows service lifecycle. The constructor loads the
 * configuration, logs the chosen settings and the current Windows identity, and builds the server.
 * OnStart and OnStop then start and stop that server. If construction fails, the error is written
 * to EventLogger and rethrown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Principal;
using System.ServiceProcess;
using NLog;
using FirstFloor.XamlSpy.Configuration;

namespace FirstFloor.XamlSpy
{
    public class XamlSpyService : ServiceBase
    {
        /// <summary>
        /// Assigned only in the constructor; OnStart and OnStop assume it is non-null.
        /// </summary>
        private XamlSpyServer server;
        private static Logger logger = LogManager.GetLogger("XamlSpyService");
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public XamlSpyService()
        {
            InitializeComponent();

            try
            {
                var config = Config.Load();
                logger.Info("XAML Spy Service created");
                logger.Info(
                    CultureInfo.InvariantCulture,
                    "Using config settings, address: {0}, port: {1}, enablePolicyServer: {2}, allowRemoteConnections: {3}",
                    config.Service.Address,
                    config.Service.Port,
                    config.Service.EnablePolicyServer,
                    config.Service.AllowRemoteConnections);
                logger.Info(CultureInfo.InvariantCulture, "Current identity: {0}", WindowsIdentity.GetCurrent().Name);
                // The server is only created here; it does not run until OnStart calls Start.
                this.server = new XamlSpyServer(config.Service);
            }
            catch (Exception x)
            {
                EventLogger.ErrorException(x, "Failed to create XamlSpyService");
                // A bare throw keeps the original stack trace, and the exception escapes the
                // constructor, so ServiceBase.Run is never reached.
                throw;
            }
        }

        protected override void OnStart(string[] args)
        {
            logger.Trace("Starting XAML Spy Service...");
            this.server.Start();
            logger.Info("XAML Spy Service started");
        }

        protected override void OnStop()
        {
            logger.Trace("Stopping XAML Spy Service...");
            this.server.Stop();
            logger.Info("XAML Spy Service stopped");
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose call, not on the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "XamlSpySvc";
        }
        #endregion

    }
}
