namespace FirstFloor.XamlSpy.Presentation
{
	/// <summary>
	/// Exposes the metadata of a command <see cref="CommandService"/>.
	/// </summary>
	public interface ICommandMetadata
	{
		/// <summary>
		/// Gets the resource URI of the command.
		/// </summary>
		string CommandUri { get; }
	}
}
