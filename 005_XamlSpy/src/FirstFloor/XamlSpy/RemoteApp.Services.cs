using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The desktop's half of a remote app: its services and trees.
    /// </summary>
    public partial class RemoteApp
    {
        private AppServiceProvider serviceProvider;

        /// <summary>
        /// Gets the services of this app, made on first use.
        /// </summary>
        public AppServiceProvider ServiceProvider
        {
            get
            {
                if (this.serviceProvider == null)
                    this.serviceProvider = new AppServiceProvider(this);
                return this.serviceProvider;
            }
        }

        public T GetAppService<T>() where T : IAppService
        {
            return this.ServiceProvider.GetAppService<T>();
        }

        public VisualTree GetVisualTree()
        {
            return this.GetAppService<VisualTree>();
        }

        /// <summary>
        /// Returns the trees the app offers, each under the name of its scheme.
        /// </summary>
        public async Task<IRemoteTree[]> GetTreesAsync()
        {
            var names = await this.GetAppService<ObjectServiceProxy>().GetRemoteTypeNames();
            return names.Select(name =>
            {
                IRemoteTree tree;
                return this.ServiceProvider.TryGetAppService(name, out tree) ? tree : new DefaultRemoteTree(this, name);
            }).ToArray();
        }
    }
}
