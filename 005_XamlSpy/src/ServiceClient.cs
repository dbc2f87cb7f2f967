using FirstFloor.XamlSpy.Services;

internal sealed class ServiceClient : ServiceProxy
{
	public ServiceClient()
	{
	}
}
