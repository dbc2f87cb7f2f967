namespace FirstFloor.XamlSpy.Services {
	/// <summary>
	/// Represents an object with a unique name that can be used from XamlSpy.
	/// </summary>
	public interface INamedService : IService {
		/// <summary>
		/// Gets or sets the service name.
		/// </summary>
		string Name {
			get;
			set;
		}
	}
}
