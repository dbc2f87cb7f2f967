/*
 * Named front end for writing log entries. Each level method forwards to Log, using the invariant
 * culture unless a format provider is given. Log asks LogService for the targets registered for
 * the level, filters them by logger name, formats the text once and hands the same LogMessage to
 * each remaining target.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    using System;
    using System.Globalization;
    using System.Linq;

    public class Logger
    {
        private LogService service;

        internal Logger(string name, LogService service)
        {
            Name = name;
            this.service = service;
        }

        public string Name
        {
            get;
            private set;
        }

        public void Trace(string message, params object[] args)
        {
            this.Log(LogLevel.Trace, CultureInfo.InvariantCulture, message, args);
        }

        public void Trace(IFormatProvider formatProvider, string message, params object[] args)
        {
            this.Log(LogLevel.Trace, formatProvider, message, args);
        }

        public void Debug(string message, params object[] args)
        {
            this.Log(LogLevel.Debug, CultureInfo.InvariantCulture, message, args);
        }

        public void Debug(IFormatProvider formatProvider, string message, params object[] args)
        {
            this.Log(LogLevel.Debug, formatProvider, message, args);
        }

        public void Info(string message, params object[] args)
        {
            this.Log(LogLevel.Info, CultureInfo.InvariantCulture, message, args);
        }

        public void Info(IFormatProvider formatProvider, string message, params object[] args)
        {
            this.Log(LogLevel.Info, formatProvider, message, args);
        }

        public void Warn(string message, params object[] args)
        {
            this.Log(LogLevel.Warn, CultureInfo.InvariantCulture, message, args);
        }

        public void Warn(IFormatProvider formatProvider, string message, params object[] args)
        {
            this.Log(LogLevel.Warn, formatProvider, message, args);
        }

        public void Error(string message, params object[] args)
        {
            this.Log(LogLevel.Error, CultureInfo.InvariantCulture, message, args);
        }

        /// <summary>
        /// The exception text is appended to the format string itself. Braces inside it can make
        /// string.Format in Log throw FormatException, in which case the unformatted combined text
        /// is stored. A null error throws NullReferenceException here.
        /// </summary>
        public void Error(Exception error, string message, params object[] args)
        {
            this.Log(LogLevel.Error, CultureInfo.InvariantCulture, message + Environment.NewLine + error.ToString(), args);
        }

        public void Error(IFormatProvider formatProvider, string message, params object[] args)
        {
            this.Log(LogLevel.Error, formatProvider, message, args);
        }

        public void Fatal(string message, params object[] args)
        {
            this.Log(LogLevel.Fatal, CultureInfo.InvariantCulture, message, args);
        }

        public void Fatal(IFormatProvider formatProvider, string message, params object[] args)
        {
            this.Log(LogLevel.Fatal, formatProvider, message, args);
        }

        public void Log(LogLevel level, IFormatProvider formatProvider, string message, params object[] args)
        {
            // Filtering happens before any formatting, so a call that no target accepts costs only
            // this lookup.
            var targets = this.service.GetTargetsForLevel(level)
                .Where(target => (target.LoggerNameFilter == null) || target.LoggerNameFilter.Contains(this.Name))
                .ToArray();

            if (targets.Length > 0)
            {
                var messageEx = new LogMessage
                {
                    TimeStamp = DateTime.Now,
                    Level = level,
                    LoggerName = this.Name,
                };

                try
                {
                    // For example, "{0} of {1}" with a single argument throws FormatException, and
                    // the catch below stores the raw template instead.
                    messageEx.FormattedMessage = string.Format(
                        formatProvider,
                        message,
                        args);
                }
                catch (FormatException)
                {
                    messageEx.FormattedMessage = message;
                }

                // All matching targets receive the same LogMessage instance.
                foreach (var target in targets)
                {
                    target.Write(messageEx);
                }
            }
        }
    }
}
