/*
 * Base class for log outputs: each has a fixed Name, a minimum LogLevel and an optional list of
 * logger names it accepts. LogService listens to LogLevelChanged to rebuild its per-level routing
 * table.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    using System;

    abstract class LogTarget
    {
        private LogLevel logLevel;

        public event EventHandler LogLevelChanged;

        public LogTarget(string name)
        {
            this.Name = name;
        }

        public abstract void Write(LogMessage message);

        private void OnLogLevelChanged()
        {
            var e = this.LogLevelChanged;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Null accepts messages from every logger; otherwise Logger.Log sends a message here only
        /// when the logger's Name is in the array.
        /// </summary>
        public string[] LoggerNameFilter
        {
            get;
            set;
        }

        public LogLevel LogLevel
        {
            get
            {
                return this.logLevel;
            }
            set
            {
                // The event fires only on an actual change, so assigning the current level again
                // triggers no table rebuild.
                if (this.logLevel != value)
                {
                    this.logLevel = value;
                    this.OnLogLevelChanged();
                }
            }
        }
    }
}
