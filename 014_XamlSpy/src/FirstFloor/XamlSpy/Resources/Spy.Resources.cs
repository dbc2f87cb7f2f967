namespace Spy
{
  /// <summary>
  /// Display texts of the performance monitors.
  /// </summary>
  internal static class Resources
  {
    public const string Performance_PrivateBytes = "Private Bytes";
    public const string Performance_PrivateBytesDesc = "Private memory of the process.";
    public const string Performance_GcMemory = "GC Memory";
    public const string Performance_GcMemoryDesc = "Memory allocated in the managed heap.";
    public const string Performance_Handles = "Handles";
    public const string Performance_HandlesDesc = "Number of handles the process has open.";
    public const string Performance_Threads = "Threads";
    public const string Performance_ThreadsDesc = "Number of threads of the process.";
    public const string Performance_FramesPerSecond = "Frames per Second";
    public const string Performance_FramesPerSecondDesc = "Frames rendered per second.";
    public const string Performance_UnknownFormat = "Unknown performance monitor '{0}'.";
  }
}
