using System;
using System.Diagnostics;
using FirstFloor.XamlSpy.Services.Client;

namespace FirstFloor.XamlSpy.Interactive
{
    /// <summary>
    /// Provides extensions for <see cref="ClientService"/>.
    /// </summary>
    public static class ClientServiceExtensions
    {
        /// <summary>
        /// Prints brief information about XamlSpy client tools.
        /// </summary>
        /// <param name="service">Client service.</param>
        public static void About(this ClientService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // The version comes from the file holding the service's own type, so it reports the
            // build of the loaded client library rather than the host executable.
            string version = FileVersionInfo.GetVersionInfo(service.GetType().Assembly.Location).ProductVersion;
            Console.WriteLine("XamlSpy {0}", version);
        }

        /// <summary>
        /// Prints information about connected clients and running applications.
        /// </summary>
        /// <param name="service">Client service.</param>
        public static void Status(this ClientService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // Only a connected service has a remote end point and application list worth printing;
            // otherwise a single line is written and nothing else is touched.
            if (service.IsConnected)
            {
                Console.WriteLine("Client: {0}", service.RemoteEndPoint);
                Console.WriteLine();
                Console.WriteLine("Applications:");
                service.Apps.Print();
            }
            else
            {
                Console.WriteLine("No client connected.");
            }
        }
    }
}
