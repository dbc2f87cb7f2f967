using System;
using System.Threading;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The forms of ITaskMonitor that the file systems and the service proxies call: progress as a
    /// count of done steps, and a child monitor that reports one step of its parent in parts.
    /// </summary>
    public static class TaskMonitorExtensions
    {
        public static CancellationToken GetToken(this ITaskMonitor monitor)
        {
            return monitor == null ? CancellationToken.None : monitor.Token;
        }

        public static void ThrowIfCancellationRequested(this ITaskMonitor monitor)
        {
            monitor.GetToken().ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Step done of total steps ("Copying {0}" with its arguments); no monitor, no report.
        /// </summary>
        public static void ReportProgress(this ITaskMonitor monitor, int done, int total, string message, params object[] args)
        {
            if (monitor != null)
                monitor.ReportProgress(total > 0 ? (double)done / total : (double?)null, message, args);
        }

        /// <summary>
        /// A monitor for step done of total steps: its progress from 0 to 1 is reported to this one
        /// as the part from done to done + 1. No monitor gives no child.
        /// </summary>
        public static ITaskMonitor CreateChildMonitor(this ITaskMonitor monitor, int done, int total)
        {
            return monitor == null ? null : new ChildTaskMonitor(monitor, done, total);
        }

        private sealed class ChildTaskMonitor : ITaskMonitor
        {
            private readonly ITaskMonitor parent;
            private readonly int done;
            private readonly int total;

            public ChildTaskMonitor(ITaskMonitor parent, int done, int total)
            {
                this.parent = parent;
                this.done = done;
                this.total = total;
            }

            public CancellationToken Token
            {
                get { return this.parent.Token; }
            }

            public void ReportProgress(double? progress, string message, params object[] o)
            {
                double? parentProgress = null;
                if (this.total > 0)
                {
                    parentProgress = (this.done + (progress ?? 0)) / this.total;
                }
                this.parent.ReportProgress(parentProgress, message, o);
            }

            public void Dispose()
            {
            }
        }
    }
}
