using FirstFloor.XamlSpy.IO;
using System.ComponentModel.Composition;

namespace FirstFloor.XamlSpy.Presentation.FileSystem
{
	/// <summary>
	/// Builds related file system nodes.
	/// </summary>
	public interface IFileNodeFactory
	{
		/// <summary>
		/// Creates a <see cref="FileSystemEntryNode"/> for the given entry, file system and owner.
		/// </summary>
		/// <param name="owner">The node's owner.</param>
		/// <param name="fileSystem">The underlying file system.</param>
		/// <param name="entry">The file system entry.</param>
		/// <returns>The entry node; or null</returns>
		FileSystemEntryNode CreateNode(IHierarchicalViewModel owner, IVirtualFileSystem fileSystem, FileSystemEntry entry);
	}

	/// <summary>
	/// Contains metadata for <see cref="IFileNodeFactory"/>.
	/// </summary>
	public interface IFileNodeFactoryMetadata
	{
		/// <summary>
		/// Gets the supported file type (accepted content type).
		/// </summary>
		string ContentType { get; }
	}
}
