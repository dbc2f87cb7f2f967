using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Presentation.FileSystem
{
	/// <summary>
	/// Exposes the local file path if addressable by the VS designer.
	/// </summary>
	public interface ILocalFileNode
	{
		/// <summary>
		/// Gets the addressable local file path.
		/// </summary>
		LocalPath LocalFilePath { get; }
	}
}
