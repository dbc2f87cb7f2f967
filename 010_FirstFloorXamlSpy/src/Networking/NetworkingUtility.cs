using System;
using System.Globalization;
using Windows.Networking;

namespace FirstFloor.XamlSpy.Networking
{
	/// <summary>
	/// General purpose network related utilities.
	/// </summary>
	public static class NetworkingUtility
	{
		public const int BufferSize = 8192;
		public const string NameLocalhost = "localhost";

		#region Socket policy server

		/// <summary>
		/// Named address of any host
		/// </summary>
		public const string AnyHost = "0.0.0.0";

		/// <summary>
		/// Named address of local host
		/// </summary>
		public const string Localhost = "127.0.0.1";

		/// <summary>
		/// Default port of designer services
		/// </summary>
		public const int DefaultServerPort = 4530;

		/// <summary>
		/// Port occupied by the socket policy server
		/// </summary>
		public const int PolicyServerPort = 943;

		#endregion

		/// <summary>
		/// Parses end point address into host name/IP and port.
		/// </summary>
		/// <param name="endPoint">End point address in the form [hostName]:[port] e.g. 127.0.0.1:1234</param>
		/// <param name="hostName">Parsed host name or IP address</param>
		/// <param name="serviceName">Parsed service name or port</param>
		public static void ParseEndPoint(string endPoint, out HostName hostName, out string serviceName)
		{
			hostName = null;
			serviceName = null;

			if (endPoint != null)
			{
				// Find first ':'
				int ix = endPoint.IndexOf(':');

				if (ix != -1)
				{
					hostName = new HostName(endPoint.Substring(0, ix));
					serviceName = endPoint.Substring(ix + 1);
					return;
				}
			}

			// Reached both for a null end point and for one without any ':'.
			throw new ArgumentException(string.Format("Invalid end point ({0})", endPoint));
		}

		/// <summary>
		/// Checks if remote host is local host or another host.
		/// </summary>
		/// <param name="hostName">Host name to check</param>
		/// <returns>True if remote host (another host), False otherwise</returns>
		public static bool IsRemoteMachine(HostName hostName)
		{
			if (hostName == null) throw new ArgumentNullException("remoteHostName");

			return hostName.DisplayName != Localhost && hostName.DisplayName != NameLocalhost;
		}

		/// <summary>
		/// Checks if port is within the legal/valid bounds.
		/// </summary>
		/// <param name="port">Port</param>
		/// <returns>True if port is valid i.e. legal, False otherwise</returns>
		public static bool IsValidPort(int port)
		{
			// Port 0 is rejected, so the accepted range is 1 to 65535 inclusive.
			return port > 0 && port <= 65535;
		}

		/// <summary>
		/// Checks if port is within the legal/valid bounds.
		/// </summary>
		/// <param name="port">Port</param>
		/// <param name="platform">Platform</param>
		/// <returns>True if port is valid i.e. legal, False otherwise</returns>
		public static bool IsValidPort(int port, Platform platform)
		{
			// Check range
			if (!IsValidPort(port))
				return false;

			// Silverlight also requires 4502 to 4534 inclusive. Other platforms only need the
			// general range.
			if (platform == Platform.Silverlight)
			{
				// Silverlight port range
				if (port < 4502 || port > 4534)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Creates "end point" address from the supplied host name/IP and port.
		/// </summary>
		/// <param name="address">Host name or IP address</param>
		/// <param name="port">Port</param>
		public static string CreateEndPoint(string address, int port)
		{
			if (address == null) throw new ArgumentNullException("address");

			// Invariant culture keeps the text independent of the current culture, e.g.
			// ("localhost", 4530) gives "localhost:4530", the form ParseEndPoint reads back.
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", address, port);
		}
	}
}
