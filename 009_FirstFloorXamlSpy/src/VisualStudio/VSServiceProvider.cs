/*
 * Wraps the Visual Studio package as an IServiceProvider. Requests go to the package, except
 * OutputPaneWriter, which is created on first request and reused until Dispose. The DTE and the
 * menu command service are also looked up once and then cached. Dispose releases only the output
 * pane writer, so a later request creates a new one.
 */
using System;
using System.ComponentModel.Design;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace FirstFloor.XamlSpy.VisualStudio
{

    public class VSServiceProvider : IServiceProvider, IDisposable
    {
        private Package _package;
        private OutputPaneWriter _logWindow;

        internal VSServiceProvider(Package package)
        {
            SetPackage(package);
        }

        private DTE _dte;

        public Package Package
        {
            get { return _package; }
        }

        private void SetPackage(Package package)
        {
            _package = package;
        }

        private OleMenuCommandService _menuCommandService;

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof (OutputPaneWriter))
            {
                // The writer receives this provider, so it can resolve its own services through
                // the same path.
                if (_logWindow == null)
                    _logWindow = new OutputPaneWriter(this);

                return _logWindow;
            }

            return ((IServiceProvider) _package).GetService(serviceType);
        }

        public T GetService<T>()
        {
            return (T) GetService(typeof (T));
        }

        public void Dispose()
        {
            if (_logWindow != null)
            {
                _logWindow.Dispose();
                _logWindow = null;
            }
        }

        public DTE GetDTE()
        {
            // A null result is not cached, so the lookup repeats on the next call.
            if (_dte == null) _dte = GetService<DTE>();
            return _dte;
        }

        public OleMenuCommandService GetMenuCommandService()
        {
            if (_menuCommandService == null)
                _menuCommandService = GetService<IMenuCommandService>() as OleMenuCommandService;

            return _menuCommandService;
        }
    }
}
