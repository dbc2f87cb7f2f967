using System.Net.Sockets;
using System.Linq;

namespace FirstFloor.XamlSpy.Networking {
	/// <summary>
	/// Represents a network host address.
	/// </summary>
	public class HostAddress {
		private static HostAddress[] __AllAddresses;
		private static HostAddress[] __PublicAddresses;

		private string __fullName;
		private string __address;

		/// <summary>
		/// Initializes a new empty host address.
		/// </summary>
		public HostAddress() { }

		/// <summary>
		/// Gets or sets the full display name.
		/// </summary>
		public string DisplayName {
			get { return __fullName; }
			set { __fullName = value; }
		}

		/// <summary>
		/// Gets or sets the actual address.
		/// </summary>
		public string Address {
			get { return __address; }
			set { __address = value; }
		}

		/// <summary>
		/// The lists are built once and cached for the life of the process, so interfaces added
		/// later do not appear.
		/// </summary>
		private static void InitializeAddresses() {
			// Nothing locks this check, so concurrent first calls may each build the arrays, and
			// the last writer wins.
			if (__AllAddresses == null) {
				var local = new[] {
					new HostAddress { DisplayName = ResourceStrings.aci(-775512219), Address = ResourceStrings.aci(-775512301) },
					new HostAddress { DisplayName = ResourceStrings.aci(-775512307), Address = ResourceStrings.aci(-775512259) }
				};
				// Public entries use the raw address as their display name.
				__PublicAddresses = NetworkingUtility.GetAddresses().Select(a => new HostAddress {
					Address = a,
					DisplayName = a
				}).ToArray();
				// The two fixed local entries always come first, ahead of the discovered
				// addresses.
				__AllAddresses = local.Concat(__PublicAddresses).ToArray();
			}
		}

		/// <summary>
		/// Gets all known public addresses. The collection is static, not dynamic.
		/// </summary>
		/// <returns>Returns an array of host addresses.</returns>
		public static HostAddress[] GetPublicAddresses() {
			InitializeAddresses();

			// The cached array itself is returned, so callers that modify it change it for
			// everyone.
			return __PublicAddresses;
		}

		/// <summary>
		/// Gets all known addresses. The collection is static, not dynamic.
		/// </summary>
		/// <returns>Returns an array of host addresses.</returns>
		public static HostAddress[] GetAllAddresses() {
			InitializeAddresses();

			return __AllAddresses;
		}

		/// <summary>
		/// Gets a host address from a given address or null if no host address is found matching the
		/// <paramref name="address"/>.
		/// </summary>
		/// <param name="address">The address.</param>
		/// <returns>Returns a host address or null.</returns>
		public static HostAddress FromAddress(string address) {
			InitializeAddresses();

			// Uses an exact, case-sensitive match and returns the first hit when addresses are
			// duplicated.
			return (from a in __AllAddresses where a.Address == address select a).FirstOrDefault();
		}

		/// <summary>
		/// Gets the host address from a given display name or null if no host address is found
		/// matching the <paramref name="displayName"/>.
		/// </summary>
		/// <param name="displayName">The display name</param>
		/// <returns>Returns a host address or null.</returns>
		public static HostAddress FromDisplayName(string displayName) {
			InitializeAddresses();

			return (from a in __AllAddresses where a.DisplayName == displayName select a).FirstOrDefault();
		}
	}
}
