/*
 * Disposable progress reporter that takes format-style message arguments and exposes a
 * cancellation token.
 */
using System;
using System.Threading;

namespace FirstFloor.XamlSpy {
    public interface ITaskMonitor : IDisposable {
        void ReportProgress(double? progress, string message, params object[] o);
        CancellationToken Token { get; }
    }
}
