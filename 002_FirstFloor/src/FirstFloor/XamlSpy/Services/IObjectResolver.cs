namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Resolves the key of an object identifier to the object; registered under the identifier's
    /// scheme.
    /// </summary>
    public interface IObjectResolver : INamedService
    {
        object ResolveObject(string key);
    }
}
