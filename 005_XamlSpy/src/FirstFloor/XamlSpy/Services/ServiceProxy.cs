using System;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// A service of a remote app: calls the app's RPC service of the same name (Name) over the
    /// app's connection.
    /// </summary>
    public class ServiceProxy : AppService
    {
        public Task<T> InvokeAsync<T>(string methodName, params object[] args)
        {
            return this.App.RpcClient.InvokeAsync<T>(this.Name, methodName, args);
        }

        public void InvokeOneWay(string methodName, params object[] args)
        {
            this.App.RpcClient.InvokeOneWay(this.Name, methodName, args);
        }

        /// <summary>
        /// Throws when the app runs a client older than the given version.
        /// </summary>
        protected void RequiresXamlSpyClient(Version version)
        {
            if (this.App.XamlSpyVersion < version)
                throw new NotSupportedException(TextFormatter.Format("This operation requires XAML Spy {0} or later in the app ({1} runs {2})", version, this.App.Name, this.App.XamlSpyVersion));
        }
    }
}
