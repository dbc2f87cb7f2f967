using System;
using System.Diagnostics;
using System.Globalization;
using NLog;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Reports the service's fatal errors to the Windows event log (source XamlSpySvc) and to the
    /// service's log file. Writing never throws, since it runs while the service is failing.
    /// </summary>
    internal static class EventLogger
    {
        private const string Source = "XamlSpySvc";
        private static Logger logger = LogManager.GetLogger("XamlSpyService");

        public static void ErrorException(Exception exception, string message)
        {
            logger.Error(exception, message);
            WriteEntry(message + Environment.NewLine + exception);
        }

        public static void Error(string format, object arg)
        {
            logger.Error(CultureInfo.InvariantCulture, format, arg);
            WriteEntry(string.Format(CultureInfo.InvariantCulture, format, arg));
        }

        private static void WriteEntry(string message)
        {
            try
            {
                EventLog.WriteEntry(Source, message, EventLogEntryType.Error);
            }
            catch (Exception)
            {
                // no event log (or no right to create the source): the log file has the error
            }
        }
    }
}
