namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// A service that ServiceProvider initializes as soon as the application has a UI thread.
    /// </summary>
    public interface IBootstrapService : IService
    {
        void Initialize();
    }
}
