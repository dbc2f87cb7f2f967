/// <summary>
/// The edition check that UserInterfaceViewModel reads through hidden names (README, "Licence"):
/// it is the licence's, and stays in force.
/// </summary>
internal sealed class dn
{
    private static readonly dn current = new dn();

    internal static dn arb()
    {
        return current;
    }

    internal bool arc()
    {
        return FirstFloor.XamlSpy.CommunityEditionVerifier.Verify();
    }
}
