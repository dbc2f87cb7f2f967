/*
 * Loads an NLog XML configuration from the per-user data folder. When no file of that name exists
 * there yet, it first copies an embedded resource from the assembly containing Config to that
 * folder. Any failure along the way returns null.
 */
using System;
using System.Globalization;
using System.IO;
using FirstFloor.XamlSpy.IO;
using NLog.Config;

namespace FirstFloor.XamlSpy.Configuration
{
    public static class NLogConfig
    {
        public static XmlLoggingConfiguration LoadNlogConfiguration(string fileName)
        {
            try
            {
                var logFile = Path.Combine(IOUtility.GetAppDataFolder(null), fileName);
                if (!File.Exists(logFile))
                {
                    // The resource name is fileName prefixed with FirstFloor.XamlSpy.Resources. An
                    // existing file is never overwritten, so edits to it persist.
                    var resource = string.Format(CultureInfo.InvariantCulture, "FirstFloor.XamlSpy.Resources.{0}", fileName);
                    using (var rs = typeof(Config).Assembly.GetManifestResourceStream(resource))
                    using (var fs = File.Create(logFile))
                    {
                        rs.CopyTo(fs);
                    }
                }

                return new XmlLoggingConfiguration(logFile);
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
