/*
 * Classifies a performance monitor value as default, byte usage or percentage.
 */
namespace FirstFloor.XamlSpy {
    public enum PerformanceMonitorType {
        Default,
        ByteUsage,
        Percentage,
    }
}
