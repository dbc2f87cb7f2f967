namespace FirstFloor.XamlSpy.Resources
{
  /// <summary>
  /// Messages the agent shows in its overlay.
  /// </summary>
  internal static class Messages
  {
    public const string ServiceNoRemoteAddress = "XAML Spy: no address of the XAML Spy service is set.";
    public const string ServiceExceptionOnTcpClientInitialize = "XAML Spy: could not connect to the XAML Spy service ({0}).";
  }
}
