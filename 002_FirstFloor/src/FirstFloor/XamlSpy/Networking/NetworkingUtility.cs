using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// Collection of useful networking methods.
    /// </summary>
    internal class NetworkingUtility
    {
        /// <summary>
        /// 8 KB, the buffer length used for socket I/O.
        /// </summary>
        public const int BufferSize = 8 * 1024;
        public const string NameLocalhost = "localhost";
        public const string AnyHost = "0.0.0.0";
        public const string Localhost = "127.0.0.1";
        public const int DefaultServerPort = 4530;
        public const int PolicyServerPort = 943;

        /// <summary>
        /// Checks whether specified host name is a local host name.
        /// </summary>
        /// <param name="address">The IP address to check.</param>
        /// <returns><c>true</c> if <paramref name="address"/> represents local host.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is null.</exception>
        public static bool IsLocalHost(string address)
        {
            if (address == null) throw new ArgumentNullException("address");
            return address == Localhost || address == NameLocalhost;
        }

        /// <summary>
        /// Checks whether port is valid for given pattform.
        /// </summary>
        /// <param name="port">The port to check.</param>
        /// <param name="platform">The platform.</param>
        /// <returns><c>true</c> if port is valid.</returns>
        public static bool IsValidPort(int port, Platform platform)
        {
            if (!IsValidPort(port)) return false;
            // Silverlight sockets may only use ports 4502 through 4534. The default server port,
            // 4530, falls inside that range.
            if (platform == Platform.Silverlight)
            {
                // http://www.adobe.com/devnet/flashplayer/articles/fplayer10_security_changes.html
                // http://msdn.microsoft.com/en-us/library/cc189008%28VS.95%29.aspx
                if (port < 4502 || port > 4534) return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether port is valid.
        /// </summary>
        /// <param name="port">The port to check.</param>
        /// <returns><c>true</c> if port is valid.</returns>
        public static bool IsValidPort(int port)
        {
            // Port 0 is excluded, so the accepted range is 1 to 65535.
            return port > 0 && port <= UInt16.MaxValue;
        }

        /// <summary>
        /// Creates the end point string from given parameters.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <param name="port">The port.</param>
        /// <returns>A string that represents the given end-point.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is null.</exception>
        public static string CreateEndPoint(string address, int port)
        {
            if (address == null) throw new ArgumentNullException("address");
            if (!IsValidPort(port)) throw new ArgumentException(TextFormatter.Format("Invalid end point port {0}", port));
            return address + ':' + port;
        }

        /// <summary>
        /// Parses the end point from string and converts it to <see cref="IPEndPoint"/>.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <returns>Instance of <see cref="IPEndPoint"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="endPoint"/> is null.</exception>
        public static IPEndPoint ParseEndPoint(string endPoint)
        {
            if (endPoint == null) throw new ArgumentNullException("endPoint");
            // The split is at the first colon, so IPv6 addresses containing colons fail to parse
            // here.
            int idx = endPoint.IndexOf(':');
            int port;
            // The port text is checked only as an int and is not range-checked here. An
            // out-of-range value makes the IPEndPoint constructor throw.
            if (idx != -1 && int.TryParse(endPoint.Substring(idx + 1), out port))
            {
                string address = endPoint.Substring(0, idx);
                // Local host names map to the IPv4 loopback without a name lookup.
                if (IsLocalHost(address))
                    return new IPEndPoint(IPAddress.Loopback, port);

                IPAddress addr = null;
                if (IPAddress.TryParse(address, out addr))
                    return new IPEndPoint(addr, port);
            }
            // Every unparsable form ends here with an ArgumentException.
            throw new ArgumentException(TextFormatter.Format("Invalid end point {0}", endPoint));
        }

        /// <summary>
        /// Gets the IPv4 addresses of this host's network interfaces that are up, loopback left out.
        /// </summary>
        /// <returns>The addresses, each once.</returns>
        public static string[] GetAddresses()
        {
            return (from ni in NetworkInterface.GetAllNetworkInterfaces()
                    where ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    from ua in ni.GetIPProperties().UnicastAddresses
                    where ua.Address.AddressFamily == AddressFamily.InterNetwork
                    select ua.Address.ToString()).Distinct().ToArray();
        }

        /// <summary>
        /// Converts end point to string.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <returns>Converted string.</returns>
        public static string ToString(EndPoint endPoint)
        {
            if (endPoint == null) throw new ArgumentNullException("endPoint");
            return endPoint.ToString();
        }
    }
}
