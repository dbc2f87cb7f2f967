/*
 * Kinds of performance monitor, numbered 0 to 2: default, byte usage, percentage.
 */
namespace FirstFloor.XamlSpy
{
    public enum PerformanceMonitorType
    {
        Default = 0,
        ByteUsage = 1,
        Percentage = 2
    }
}
