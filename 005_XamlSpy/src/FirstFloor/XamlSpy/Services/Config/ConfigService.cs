using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Networking;
using FirstFloor.XamlSpy.Services.Client;
using FirstFloor.XamlSpy.Services.Server;

namespace FirstFloor.XamlSpy.Services.Config
{
    /// <summary>
    /// The settings that the build tasks, the Visual Studio package and the app registration share.
    /// They are kept in the same config.xml as Configuration.Config, in the same elements and
    /// attributes, so the relay service reads what is saved here; other elements of the file are
    /// kept as they are. Nothing but StopAndRestart needs WPF, so an MSBuild on .NET Core can load it.
    /// </summary>
    public class ConfigService : IService
    {
        public ConfigService()
        {
            Service = new ServiceElement();
            Explorer = new ExplorerElement();
            General = new GeneralElement();
            Selection = new SelectionElement();
        }

        public event EventHandler Saved;

        public ServiceElement Service { get; private set; }
        public ExplorerElement Explorer { get; private set; }
        public GeneralElement General { get; private set; }
        public SelectionElement Selection { get; private set; }

        private static string ConfigFile
        {
            get { return Path.Combine(IOUtility.GetAppDataFolder(null), "config.xml"); }
        }

        /// <summary>
        /// Reads the file again. A section or attribute that the file lacks takes its default, and
        /// so does every section when there is no file.
        /// </summary>
        public void Load()
        {
            var service = new ServiceElement();
            var explorer = new ExplorerElement();
            var general = new GeneralElement();
            var selection = new SelectionElement();

            if (File.Exists(ConfigFile))
            {
                var root = XDocument.Load(ConfigFile).Root;

                var e = root.Element("service");
                if (e != null)
                {
                    service.Address = e.AttributeValue("address", service.Address);
                    service.PreferredPublicAddress = e.AttributeValue("preferredNonLocalAddress", service.PreferredPublicAddress);
                    service.Port = e.AttributeValue("port", service.Port);
                    // Stored encrypted, as Configuration.Config stores it.
                    string password = e.AttributeValue("password", (string)null);
                    if (password != null)
                        service.Password = Crypto.Decrypt(password);
                    service.EnablePolicyServer = e.AttributeValue("policyServer", service.EnablePolicyServer);
                    service.AllowRemoteConnections = e.AttributeValue("allowRemoteConnections", service.AllowRemoteConnections);
                }

                e = root.Element("explorer");
                if (e != null)
                {
                    explorer.AutoCollapseAll = e.AttributeValue("autoCollapseAll", explorer.AutoCollapseAll);
                    explorer.AutoGotoSource = e.AttributeValue("autoGotoSource", explorer.AutoGotoSource);
                    explorer.AutoSelectTemplatedParent = e.AttributeValue("autoSelectTemplatedParent", explorer.AutoSelectTemplatedParent);
                    explorer.ShowAllApps = e.AttributeValue("showAllApps", explorer.ShowAllApps);
                    explorer.ShowNoAppsMessage = e.AttributeValue("showNoAppsMessage", explorer.ShowNoAppsMessage);
                }

                e = root.Element("general");
                if (e != null)
                {
                    general.CheckForUpdates = e.AttributeValue("checkForUpdates", general.CheckForUpdates);
                    general.BuildConfiguration = e.AttributeValue("buildConfiguration", general.BuildConfiguration);
                    general.GenerateXamlSourceCodeLineInfo = e.AttributeValue("generateXamlSourceCodeLineInfo", general.GenerateXamlSourceCodeLineInfo);
                    general.RenderCuesInPopup = e.AttributeValue("renderCuesInPopup", general.RenderCuesInPopup);
                }

                e = root.Element("selection");
                if (e != null)
                {
                    selection.Options = e.AttributeValue("options", selection.Options);
                    selection.Color = UInt32.Parse(e.AttributeValue("color", selection.Color.ToString("X8", CultureInfo.InvariantCulture)), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
            }

            Service = service;
            Explorer = explorer;
            General = general;
            Selection = selection;
        }

        /// <summary>
        /// Writes the four sections into the file, keeping its other elements. Returns false with
        /// the exception in error when that fails; Saved is raised only on success.
        /// </summary>
        public bool TrySave(out Exception error)
        {
            error = null;
            try
            {
                var doc = File.Exists(ConfigFile) ? XDocument.Load(ConfigFile) : new XDocument(new XElement("config"));
                Replace(doc.Root, new XElement("service",
                    new XAttribute("address", Service.Address),
                    Service.PreferredPublicAddress == null ? null : new XAttribute("preferredNonLocalAddress", Service.PreferredPublicAddress),
                    new XAttribute("port", Service.Port.ToXmlString()),
                    Service.Password == null ? null : new XAttribute("password", Crypto.Encrypt(Service.Password)),
                    new XAttribute("policyServer", Service.EnablePolicyServer.ToXmlString()),
                    new XAttribute("allowRemoteConnections", Service.AllowRemoteConnections.ToXmlString())));
                Replace(doc.Root, new XElement("explorer",
                    new XAttribute("autoCollapseAll", Explorer.AutoCollapseAll.ToXmlString()),
                    new XAttribute("autoGotoSource", Explorer.AutoGotoSource.ToXmlString()),
                    new XAttribute("autoSelectTemplatedParent", Explorer.AutoSelectTemplatedParent.ToXmlString()),
                    new XAttribute("showAllApps", Explorer.ShowAllApps.ToXmlString()),
                    new XAttribute("showNoAppsMessage", Explorer.ShowNoAppsMessage.ToXmlString())));
                Replace(doc.Root, new XElement("general",
                    new XAttribute("checkForUpdates", General.CheckForUpdates.ToXmlString()),
                    new XAttribute("buildConfiguration", General.BuildConfiguration),
                    new XAttribute("generateXamlSourceCodeLineInfo", General.GenerateXamlSourceCodeLineInfo.ToXmlString()),
                    new XAttribute("renderCuesInPopup", General.RenderCuesInPopup.ToXmlString())));
                Replace(doc.Root, new XElement("selection",
                    new XAttribute("options", Selection.Options.ToXmlString()),
                    new XAttribute("color", Selection.Color.ToString("X8", CultureInfo.InvariantCulture))));
                doc.Save(ConfigFile);
            }
            catch (Exception e)
            {
                error = e;
                return false;
            }

            if (Saved != null)
                Saved(this, EventArgs.Empty);
            return true;
        }

        private static void Replace(XElement root, XElement element)
        {
            var old = root.Element(element.Name);
            if (old != null)
                old.ReplaceWith(element);
            else
                root.Add(element);
        }

        /// <summary>
        /// Restarts the registration server (ServerService, which the Visual Studio package runs)
        /// where the saved service settings say, and connects the desktop's client to it again with
        /// the saved password; a server that listens on every address is reached over loopback.
        /// </summary>
        public void StopAndRestart()
        {
            var settings = Service;
            var client = ServiceProvider.GetService<ClientService>();
            var server = ServiceProvider.GetService<ServerService>();
            client.Close();
            server.Stop();
            server.Start();
            string address = settings.Address == NetworkingUtility.AnyHost ? NetworkingUtility.Localhost : settings.Address;
            ThreadHelper.BeginUIInvoke(() => client.ConnectAsync(address, settings.Port, settings.Password));
        }
    }
}
