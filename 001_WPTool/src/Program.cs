/*
 * Acts as a command-line bridge to Windows Phone devices through the SmartDevice connectivity API.
 * "listdevices" prints every platform and its devices as XML on stdout. "launchapp <deviceId>
 * <xapPath>" reads the package manifest and finds the device by id. It then connects, updates or
 * installs the app by product id, launches it and disconnects. Any exception is reported as a
 * message on stderr with exit code -1.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using FirstFloor.XamlSpy.Platforms.Packaging;
using Microsoft.SmartDevice.Connectivity;

namespace WPTool
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Argument matching is exact and case-sensitive; any other count or verb falls
                // through, so the process does nothing and exits with code 0.
                if (args.Length == 1 && args[0] == "listdevices")
                {
                    ListDevices();
                }
                else if (args.Length == 3 && args[0] == "launchapp")
                {
                    LaunchApp(args[1], args[2]);
                }
            }
            catch (Exception x)
            {
                // Only the message is written, with no stack trace; the -1 exit code lets a
                // calling process tell failure from success.
                Console.Error.Write(x.Message);
                Environment.ExitCode = -1;
            }
        }

        private static void LaunchApp(string deviceId, string xapPath)
        {
            var package = Package.Create(xapPath);
            var manifest = WMAppManifest.ReadFrom(package, true);

            string iconPath = null;
            if (manifest.IconPath != null)
            {
                // The icon is optional; when the manifest names none, null is passed on as the
                // icon path to install or update.
                iconPath = package.ExtractEntryToTempStorage(manifest.IconPath);
            }

            // The lookup runs before the try block, so an unknown id throws before Connect and
            // Disconnect is never reached.
            Device device = GetDevice(deviceId);
            try
            {
                device.Connect();

                RemoteApplication remoteApp;
                // An app already present under this product id is updated in place rather than
                // installed again.
                if (device.IsApplicationInstalled(manifest.ProductId))
                {
                    remoteApp = device.GetApplication(manifest.ProductId);
                    remoteApp.UpdateApplication(manifest.Genre, iconPath, xapPath);
                }
                else
                {
                    remoteApp = device.InstallApplication(manifest.ProductId, manifest.ProductId, manifest.Genre, iconPath, xapPath);
                }

                remoteApp.Launch();
            }
            finally
            {
                // Runs even when install, update or launch throws, so the connection is always
                // released after a successful lookup.
                device.Disconnect();
            }
        }

        /// <summary>
        /// Platforms are searched in enumeration order and the first matching device wins;
        /// ArgumentException is thrown when no platform knows the id.
        /// </summary>
        private static Device GetDevice(string deviceId)
        {
            var platforms = new DatastoreManager(1033);
          
            foreach (Platform platform in platforms.GetPlatforms())
            {
                Device device = platform.GetDevice(new ObjectId(deviceId));
                if (device != null)
                {
                    return device;
                }
            }
        
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Unknown device id {0}", deviceId));
        }
        
        private static void ListDevices()
        {
            var platforms = new DatastoreManager(1033);

            // Output nests device elements under devices under platform under platforms;
            // isEmulator comes from bool.ToString, so it reads "True" or "False". Disposing the
            // writer flushes it to stdout.
            using (var writer = XmlWriter.Create(Console.Out))
            {
                writer.WriteStartElement("platforms");
                    foreach (Platform platform in platforms.GetPlatforms())
                    {
                        writer.WriteStartElement("platform");
                            writer.WriteAttributeString("id", platform.Id.ToString());
                            writer.WriteAttributeString("name", platform.Name);
                            writer.WriteStartElement("devices");
                                foreach (Device device in platform.GetDevices())
                                {
                                    writer.WriteStartElement("device");
                                        writer.WriteAttributeString("id", device.Id.ToString());
                                        writer.WriteAttributeString("name", device.Name);
                                        writer.WriteAttributeString("isEmulator", device.IsEmulator().ToString());
                                    writer.WriteEndElement();
                                }
                            writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                writer.WriteEndElement();
            }
        }
    }
}
