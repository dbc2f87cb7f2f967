namespace FirstFloor.XamlSpy.Services {
	/// <summary>
	/// Marks a service that the service providers create and hand out by its type.
	/// </summary>
	public interface IService {
	}
}
