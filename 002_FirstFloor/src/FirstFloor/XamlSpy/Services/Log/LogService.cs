/*
 * Keeps the registry of named loggers and log targets and a per-level lookup table that Logger
 * reads on every call. Registering or unregistering a target, or changing a registered target's
 * LogLevel, rebuilds that table through the LogLevelChanged event. Dictionary and table changes
 * happen under syncRoot, while reads of the table take no lock.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    class LogService : IService
    {
        private Dictionary<string, Logger> loggers = new Dictionary<string, Logger>();
        private Dictionary<string, LogTarget> targets = new Dictionary<string, LogTarget>();
        /// <summary>
        /// Indexed by (int)LogLevel; each slot holds the targets that accept messages at that
        /// level. The whole array is replaced on rebuild, never edited in place.
        /// </summary>
        private LogTarget[][] targetsByLevel;
        private object syncRoot = new object();

        public LogService()
        {
            // Every LogService starts with the debugger target set to Warn.
            this.RegisterTarget(new DebuggerTarget()
            {
                LogLevel = LogLevel.Warn,
            });
        }

        private void ResetTargetLevelMap()
        {
            lock (this.syncRoot)
            {
                this.targetsByLevel = new LogTarget[7][];

                for (int i = 0; i < 7; i++)
                {
                    // A target whose level casts to L lands in every slot whose index is at least
                    // L. ToArray runs the filter immediately, while i still holds this iteration's
                    // value.
                    this.targetsByLevel[i] = this.targets.Values.Where(target => i >= (int)target.LogLevel).ToArray();
                }
            }
        }

        private void OnTargetLogLevelChanged(object sender, EventArgs e)
        {
            this.ResetTargetLevelMap();
        }

        public void RegisterTarget(LogTarget target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            // Subscribing lets a later LogLevel change on this target rebuild the table. A second
            // target with the same Name makes Dictionary.Add throw ArgumentException.
            target.LogLevelChanged += this.OnTargetLogLevelChanged;

            lock (this.syncRoot)
            {
                this.targets.Add(target.Name, target);
            }

            // ResetTargetLevelMap takes syncRoot itself, so it is called after the lock above is
            // released.
            this.ResetTargetLevelMap();
        }

        public void UnregisterTarget(string targetName)
        {
            LogTarget target;

            lock (this.syncRoot)
            {
                if (this.targets.TryGetValue(targetName, out target))
                {
                    this.targets.Remove(targetName);
                }
            }

            // TryGetValue leaves target null for an unknown name, so unregistering a name that was
            // never registered does nothing.
            if (target != null)
            {
                target.LogLevelChanged -= this.OnTargetLogLevelChanged;
                this.ResetTargetLevelMap();
            }
        }

        public LogTarget GetTarget(string targetName)
        {
            LogTarget target;

            lock (this.syncRoot)
            {
                if (this.targets.TryGetValue(targetName, out target))
                {
                    return target;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the current shared array without locking; a level whose int value falls outside
        /// 0 to 6 throws IndexOutOfRangeException.
        /// </summary>
        public LogTarget[] GetTargetsForLevel(LogLevel level)
        {
            return this.targetsByLevel[(int)level];
        }

        /// <summary>
        /// Loggers are cached by name, so repeated calls with the same name return the same Logger
        /// instance.
        /// </summary>
        public Logger GetLogger(string name)
        {
            Logger logger;

            lock (this.syncRoot)
            {
                if (!this.loggers.TryGetValue(name, out logger))
                {
                    logger = new Logger(name, this);
                    this.loggers.Add(name, logger);
                }
            }

            return logger;
        }
    }
}
