/*
 * Holds one log entry (logger name, time, level and the text already formatted by Logger) and
 * renders it as a single line. LogMessageExtensions.Format is the rendering TextBoxTarget uses for
 * each line it shows.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    using System;

    class LogMessage
    {
        public string LoggerName
        {
            get;
            set;
        }

        public DateTime TimeStamp
        {
            get;
            set;
        }

        public LogLevel Level
        {
            get;
            set;
        }

        public string FormattedMessage
        {
            get;
            set;
        }
    }

    static class LogMessageExtensions
    {
        public static string Format(this LogMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            // {1,-5} left-aligns the upper-cased level in five characters, so Info becomes "INFO "
            // and Error fills the width exactly; the invariant culture keeps the timestamp layout
            // the same on every machine.
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd hh:mm:ss.ffff} {1,-5} [{2}] {3}",
                message.TimeStamp,
                message.Level.ToString().ToUpperInvariant(),
                message.LoggerName,
                message.FormattedMessage);
        }
    }
}
