// Stand-in for the phone SDK's Microsoft.SmartDevice.Connectivity (its device datastore, devices and
// remote applications), which can't be had here. It is no device: the platforms and devices are read
// from a small XML data file, and installs, updates and launches are written back into that file.
// The file is the one the environment variable SMARTDEVICE_DATASTORE names, else
// Microsoft.SmartDevice.Connectivity.xml beside this assembly; no file means no platforms.
//
// <datastore>
//   <platform id="..." name="...">
//     <device id="..." name="..." isEmulator="true|false">
//       <application productId="{guid}" instanceId="{guid}" genre="..." iconPath="..." xapPath="..."
//                    installed="..." updated="..." launched="..." launches="n" />
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SmartDevice.Connectivity
{
    public class DatastoreManager
    {
        public const string DatastoreVariable = "SMARTDEVICE_DATASTORE";

        private readonly Datastore store;

        /// <summary>
        /// The locale id chooses the language of the SDK's own texts; this stand-in has none.
        /// </summary>
        public DatastoreManager(int localeId)
        {
            string path = Environment.GetEnvironmentVariable(DatastoreVariable);
            if (String.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(DatastoreManager).Assembly.Location), "Microsoft.SmartDevice.Connectivity.xml");
            }
            this.store = new Datastore(path);
        }

        public Collection<Platform> GetPlatforms()
        {
            return new Collection<Platform>(this.store.Root.Elements("platform").Select(p => new Platform(this.store, p)).ToList());
        }
    }

    internal class Datastore
    {
        private readonly string path;

        public Datastore(string path)
        {
            this.path = path;
            this.Document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("datastore"));
        }

        public XDocument Document { get; private set; }

        public XElement Root
        {
            get { return this.Document.Root; }
        }

        public void Save()
        {
            this.Document.Save(this.path);
        }
    }

    public class ObjectId
    {
        private readonly string id;

        public ObjectId(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            this.id = id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ObjectId;
            return other != null && String.Equals(this.id, other.id, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.id);
        }

        public override string ToString()
        {
            return this.id;
        }
    }

    /// <summary>
    /// A platform or device: an element of the data file with an id and a name.
    /// </summary>
    public abstract class DatastoreObject
    {
        internal readonly Datastore store;
        internal readonly XElement element;

        internal DatastoreObject(Datastore store, XElement element)
        {
            this.store = store;
            this.element = element;
        }

        public ObjectId Id
        {
            get { return new ObjectId((string)this.element.Attribute("id")); }
        }

        public string Name
        {
            get { return (string)this.element.Attribute("name"); }
        }
    }

    public class Platform : DatastoreObject
    {
        internal Platform(Datastore store, XElement element)
            : base(store, element)
        {
        }

        public Collection<Device> GetDevices()
        {
            return new Collection<Device>(this.element.Elements("device").Select(d => new Device(this.store, d)).ToList());
        }

        /// <summary>
        /// Returns null when this platform has no device of that id.
        /// </summary>
        public Device GetDevice(ObjectId id)
        {
            return GetDevices().FirstOrDefault(d => d.Id.Equals(id));
        }
    }

    public class Device : DatastoreObject
    {
        private bool connected;

        internal Device(Datastore store, XElement element)
            : base(store, element)
        {
        }

        public bool IsEmulator()
        {
            return (bool?)this.element.Attribute("isEmulator") ?? false;
        }

        public void Connect()
        {
            this.connected = true;
        }

        public void Disconnect()
        {
            this.connected = false;
        }

        public bool IsApplicationInstalled(Guid productId)
        {
            EnsureConnected();
            return FindApplication(productId) != null;
        }

        public RemoteApplication GetApplication(Guid productId)
        {
            EnsureConnected();
            var app = FindApplication(productId);
            if (app == null)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The application {0} is not installed on {1}.", productId.ToString("B"), this.Name));
            }
            return new RemoteApplication(this, app);
        }

        public RemoteApplication InstallApplication(Guid productId, Guid instanceId, string applicationGenre, string iconPath, string xapPackage)
        {
            EnsureConnected();
            if (FindApplication(productId) != null)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The application {0} is already installed on {1}.", productId.ToString("B"), this.Name));
            }
            var app = new XElement("application",
                new XAttribute("productId", productId.ToString("B")),
                new XAttribute("instanceId", instanceId.ToString("B")),
                new XAttribute("installed", DateTime.Now.ToString("s", CultureInfo.InvariantCulture)),
                new XAttribute("launches", 0));
            this.element.Add(app);
            var result = new RemoteApplication(this, app);
            result.Store(applicationGenre, iconPath, xapPackage);
            return result;
        }

        internal void EnsureConnected()
        {
            if (!this.connected)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The device {0} is not connected.", this.Name));
            }
        }

        internal void Save()
        {
            this.store.Save();
        }

        private XElement FindApplication(Guid productId)
        {
            return this.element.Elements("application").FirstOrDefault(a => (Guid)a.Attribute("productId") == productId);
        }
    }

    public class RemoteApplication
    {
        private readonly Device device;
        private readonly XElement element;

        internal RemoteApplication(Device device, XElement element)
        {
            this.device = device;
            this.element = element;
        }

        public void UpdateApplication(string applicationGenre, string iconPath, string xapPackage)
        {
            this.device.EnsureConnected();
            this.element.SetAttributeValue("updated", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            Store(applicationGenre, iconPath, xapPackage);
        }

        public void Launch()
        {
            this.device.EnsureConnected();
            this.element.SetAttributeValue("launched", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            this.element.SetAttributeValue("launches", ((int?)this.element.Attribute("launches") ?? 0) + 1);
            this.device.Save();
        }

        /// <summary>
        /// The package (and the icon, when given) must exist, as a transfer to the device reads them.
        /// </summary>
        internal void Store(string applicationGenre, string iconPath, string xapPackage)
        {
            foreach (var file in new[] { xapPackage, iconPath }.Where(f => f != null))
            {
                if (!File.Exists(file))
                {
                    throw new FileNotFoundException(String.Format(CultureInfo.InvariantCulture, "The file '{0}' does not exist.", file), file);
                }
            }
            this.element.SetAttributeValue("genre", applicationGenre);
            this.element.SetAttributeValue("iconPath", iconPath);
            this.element.SetAttributeValue("xapPath", Path.GetFullPath(xapPackage));
            this.device.Save();
        }
    }
}
