namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Names under which the in-app agents register their RPC services (P2P generation); the
    /// service proxies call the same names.
    /// </summary>
    public static partial class ServiceNames
    {
        public const string StorageService = "storage";
        public const string SensorService = "Sensor";
        public const string PerformanceService = "Performance";
        public const string UIService = "UI";
        public const string UICallback = "uic";
    }
}
