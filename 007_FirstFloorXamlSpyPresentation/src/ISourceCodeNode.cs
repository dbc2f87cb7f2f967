using FirstFloor.XamlSpy.Xaml;

namespace FirstFloor.XamlSpy.Presentation
{
	/// <summary>
	/// Source node providing additional source info.
	/// </summary>
	public interface ISourceCodeNode
	{
		/// <summary>
		/// Gets the 'pretty' display name.
		/// </summary>
		string SourceCodeDisplayName { get; }

		/// <summary>
		/// Gets teh source code info.
		/// </summary>
		SourceInfo SourceCode { get; }
	}
}
