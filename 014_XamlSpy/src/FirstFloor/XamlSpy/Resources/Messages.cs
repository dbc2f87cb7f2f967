namespace FirstFloor.XamlSpy
{
  /// <summary>
  /// Messages the agent shows in its overlay.
  /// </summary>
  internal static class Messages
  {
    public const string ServiceNoRemoteAddress = "XAML Spy: no address of the XAML Spy service is set.";
    public const string ServiceExceptionOnTcpClientInitialize = "XAML Spy: could not connect to the XAML Spy service ({0}).";

    /// <summary>
    /// The text of a notice: "premium-ready" when an inspector connected after the registration was
    /// confirmed as a premium one, "premium-downgraded" when it connected without.
    /// </summary>
    public static string GetNotice(string notice)
    {
      switch (notice)
      {
        case "premium-ready":
          return "XAML Spy is connected.";
        case "premium-downgraded":
          return "XAML Spy is connected; picking and the keys need a licence.";
        default:
          return notice;
      }
    }
  }
}
