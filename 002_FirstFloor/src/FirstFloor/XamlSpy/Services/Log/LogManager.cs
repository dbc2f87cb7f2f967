/*
 * Static entry point that returns named loggers from the LogService resolved through
 * ServiceProvider.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    public static class LogManager
    {
        public static Logger GetLogger(string name)
        {
            return ServiceProvider.GetService<LogService>().GetLogger(name);
        }
    }
}
