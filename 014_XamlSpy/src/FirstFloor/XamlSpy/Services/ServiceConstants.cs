namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Constants of the in-app services.
  /// </summary>
  internal static class ServiceConstants
  {
    /// <summary>
    /// Matches every folder and file of a store.
    /// </summary>
    public const string SearchFilter = "*";

    public const string PrivateBytesPerfMonName = "PrivateBytes";
    public const string GcBytesPerfMonName = "GcBytes";
    public const string HandleCountPerfMonName = "HandleCount";
    public const string ThreadCountPerfMonName = "ThreadCount";
    public const string FramesPerSecondPerfMonName = "FramesPerSecond";
  }

  /// <summary>
  /// Methods the agent calls back on the inspector.
  /// </summary>
  internal static class RpcNames
  {
    public const string OnSensorReading = "OnSensorReading";

    /// <summary>
    /// Takes the agent's client id and the ids of the path from the element picked up to its root object.
    /// </summary>
    public const string OnElementSelected = "OnElementSelected";
  }
}
