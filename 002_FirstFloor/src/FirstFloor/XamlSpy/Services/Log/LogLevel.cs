namespace FirstFloor.XamlSpy.Services.Log
{
    /// <summary>
    /// Severity of a log message, lowest first; a target set to Off writes nothing.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }
}
