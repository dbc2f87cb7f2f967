/*
 * Tells an explorer client from an application client.
 */
namespace FirstFloor.XamlSpy
{
    public enum ClientType
    {
        Explorer = 0,
        Application = 1
    }
}
