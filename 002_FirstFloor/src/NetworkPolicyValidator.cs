/*
 * Builds a lazily evaluated list of setting messages from the host name, adapter address,
 * remote-connection flag, policy-server flag and port, yielding one string-table message for each
 * failed check.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using FirstFloor.XamlSpy.Networking;

[Export]
public sealed partial class NetworkPolicyValidator : ProviderBase
{
    IEnumerable<string> Messages
    {
        get
        {
            if (string.IsNullOrEmpty(this.HostName))
            {
                yield return StringTable.GetString(-281941013);
            }

            // Stays null when no adapter is set, so the comparisons below test null instead of
            // dereferencing Adapter.
            string addressString = null;
            if (this.Adapter != null)
            {
                addressString = this.Adapter.Address;
            }
            // A match here skips both checks in the else branch, so remote connections go
            // unchecked.
            if (addressString == StringTable.GetString(-281941187))
            {
                yield return StringTable.GetString(-281941203);
            }
            else
            {
                if (addressString != StringTable.GetString(-281941372))
                {
                    yield return StringTable.GetString(-281941390);
                }

                if (!this.AllowRemoteConnections)
                {
                    yield return StringTable.GetString(-281941491);
                }
            }

            if (!this.EnablePolicyServer)
            {
                yield return StringTable.GetString(-281941680);
            }

            if (!NetworkingUtility.IsValidPort(this.Port))
            {
                yield return StringTable.GetString(-281941806);
            }
        }
    }
}
