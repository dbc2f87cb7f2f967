/*
 * Hosts the XAML Spy Windows service. It first installs a handler for unhandled exceptions and
 * loads the NLog configuration from a file. It then hands a single XamlSpyService to
 * ServiceBase.Run, which blocks until the service stops. Crashes are reported through EventLogger.
 */
using System;
using System.ServiceProcess;
using NLog;
using FirstFloor.XamlSpy.Configuration;

namespace FirstFloor.XamlSpy
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Registered before anything else, so that failures while loading configuration or
            // constructing the service still get logged.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            LogManager.Configuration = NLogConfig.LoadNlogConfiguration("XamlSpyService.nlog");

            ServiceBase[] ServicesToRun;
			ServicesToRun = new ServiceBase[] { new XamlSpyService() };
            ServiceBase.Run(ServicesToRun);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception, so the fallback branch logs the raw
            // object instead.
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                EventLogger.ErrorException(ex, "An unhandled error occurred");
            }
            else
            {
                EventLogger.Error("An unhandled error occurred\r\n{0}", e.ExceptionObject);
            }
        }
    }
}
