using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using FirstFloor.XamlSpy.Services;
namespace FirstFloor.XamlSpy {
	/// <summary>
	/// IRemoteTree provides access to a tree of objects in a remote application.
	/// </summary>
	public interface IRemoteTree : IAppService {
		/// <summary>
		/// Gets root objects of this tree.
		/// </summary>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> GetRootObjectsAsync( int page = 0, int pageSize = 100 );
		/// <summary>
		/// Gets all items in this tree
		/// </summary>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> GetDescendantsAsync( int page = 0, int pageSize = 100 );
		/// <summary>
		/// Searches the tree for objects that match search criteria
		/// </summary>
		/// <param name="searchTerm">Search term</param>
		/// <param name="settings">Additional search settings</param>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> SearchAsync( string searchTerm, SearchSettings settings = null, int page = 0, int pageSize = 100 );
		/// <summary>
		/// Attempts to locate an object by evaluating an XPath expression.
		/// </summary>
		/// <param name="expression">XPath expression which uniquely identifies an object.</param>
		/// <returns>Object located by the expression or null.</returns>
		Task<IRemoteTreeObject> XPathSelectObjectAsync( string expression );
		/// <summary>
		/// Selects objects by evaluating a given XPath expression.
		/// </summary>
		/// <param name="expression">XPath expression that selects zero or more objects.</param>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> XPathSelectObjectsAsync( string expression, int page = 0, int pageSize = 100 );
	}
	/// <summary>
	/// An object in a remote application
	/// </summary>
	public interface IRemoteTreeObject : IRemoteObject {
		/// <summary>
		/// Gets the application that hosts this object.
		/// </summary>
		RemoteApp App {
			get;
		}
		/// <summary>
		/// Determines whether the object is a leaf (it doesn't have children)
		/// </summary>
		bool IsLeaf {
			get;
		}
		/// <summary>
		/// Gets total number of descendants
		/// </summary>
		int DescendantCount {
			get;
		}
		/// <summary>
		/// Gets the depth of this object.
		/// </summary>
		int Depth {
			get;
		}
		/// <summary>
		/// Gets export information of this object.
		/// </summary>
		SourceInfo SourceInfo {
			get;
		}
		/// <summary>
		/// Gets children of this object.
		/// </summary>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> GetChildrenAsync( int page = 0, int pageSize = 100 );
		/// <summary>
		/// Gets ancestors of this object.
		/// </summary>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> GetAncestorsAsync( int page = 0, int pageSize = 100 );
		/// <summary>
		/// Gets all the descendants of this object.
		/// </summary>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> GetDescendantsAsync( int page = 0, int pageSize = 100 );
		/// <summary>
		/// Searches the tree for objects that match search criteria.
		/// </summary>
		/// <param name="searchTerm">Search term.</param>
		/// <param name="settings">Additional search settings</param>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> SearchAsync( string searchTerm, SearchSettings settings = null, int page = 0, int pageSize = 100 );
		/// <summary>
		/// Attempts to locate an object by evaluating an XPath expression.
		/// </summary>
		/// <param name="expression">XPath expression which uniquely identifies an object.</param>
		/// <returns>Object located by the expression or null.</returns>
		Task<IRemoteTreeObject> XPathSelectObjectAsync( string expression );
		/// <summary>
		/// Selects objects by evaluating a given XPath expression.
		/// </summary>
		/// <param name="expression">XPath expression that selects zero or more objects.</param>
		/// <param name="page">Page offset.</param>
		/// <param name="pageSize">Maximum size of a page.</param>
		/// <returns>Selected objects.</returns>
		Task<IReadOnlyCollectionPage<IRemoteTreeObject>> XPathSelectObjectsAsync( string expression, int page = 0, int pageSize = 100 );
		/// <summary>
		/// Returns an XPath expression that uniquely identifies this object in a tree.
		/// </summary>
		/// <returns>XPath expression.</returns>
		Task<string> GetXPathExpressionAsync();
		/// <summary>
		/// Returns the XAML markup of this object.
		/// </summary>
		/// <returns>XAML markup.</returns>
		Task<string> GetXamlAsync();
	}
}
namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Specifies which object values are matched by a search.
	/// </summary>
	[Flags]
	public enum SearchTargets {
		None = 0,
		DisplayName = 1,
		Name = 2,
		All = DisplayName | Name
	}
	/// <summary>
	/// Specifies how a selected object is highlighted.
	/// </summary>
	[Flags]
	public enum SelectionOptions {
		None = 0,
		Browsing = 1,
		Animate = 2,
		Stroke = 4,
		Fill = 8,
		Inverted = 16,
		Tooltip = 32,
		Default = Stroke | Inverted
	}
	/// <summary>
	/// Specifies the kind of a change in an object tree.
	/// </summary>
	public enum TreeChangeType {
		Add,
		Remove
	}
	/// <summary>
	/// Describes features of a remote type.
	/// </summary>
	[Flags]
	public enum TypeDefinitionFeatures {
		None = 0,
		IsNullable = 1,
		IsDynamic = 2,
		IsPrimitive = 4,
		IsVisual = 8
	}
}
namespace FirstFloor.XamlSpy.Automation {
	/// <summary>
	/// Provides access to controls that expand to show and collapse to hide their content.
	/// </summary>
	public interface IExpandCollapseProvider {
		Task CollapseAsync();
		Task ExpandAsync();
	}
	/// <summary>
	/// Provides access to controls that can be invoked.
	/// </summary>
	public interface IInvokeProvider {
		Task InvokeAsync();
	}
	/// <summary>
	/// Provides access to controls that can be scrolled.
	/// </summary>
	public interface IScrollProvider {
		Task ScrollAsync( ScrollAmount horizontalAmount, ScrollAmount verticalAmount );
		Task SetScrollPercentAsync( double horizontalPercent, double verticalPercent );
	}
	/// <summary>
	/// Provides access to controls that contain text.
	/// </summary>
	public interface ITextProvider {
		Task<Value> GetSelectionAsync();
		Task<Value> GetVisibleRangesAsync();
		Task<Value> RangeFromPointAsync( System.Windows.Point screenLocation );
	}
	/// <summary>
	/// Provides access to controls that have a value.
	/// </summary>
	public interface IValueProvider {
		Task SetValueAsync( string value );
	}
	public enum ScrollAmount {
		LargeDecrement,
		SmallDecrement,
		NoAmount,
		LargeIncrement,
		SmallIncrement
	}
}
namespace FirstFloor.XamlSpy.Services {
	/// <summary>
	/// Describes services of well-known names.
	/// </summary>
	public static partial class ServiceNames {
		public const string Automation = "automation";
		public const string AutomationRpc = "automation-rpc";
		public const string AutomationProvider = "automation-provider";
		public const string ClientRpc = "client-rpc";
		public const string EventRpc = "event-rpc";
		public const string Forms = "forms";
		public const string FormsRpc = "forms-rpc";
		public const string Logical = "logical";
		public const string ObjectRpc = "obj-rpc";
		public const string ServerRpc = "server-rpc";
		public const string Storage = "storage";
		public const string StorageRpc = "storage-rpc";
		public const string SystemRpc = "system-rpc";
		public const string Visual = "visual";
		public const string VisualRpc = "visual-rpc";
	}
}
namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Represents a single page out of a collection of items that can be enumerated
	/// and is typically paged to amend for large collection sizes.
	/// </summary>
	/// <typeparam name="T">Item type.</typeparam>
	public interface IReadOnlyCollectionPage<out T> : IReadOnlyCollection<T> {
		/// <summary>
		/// Gets the page offset.
		/// </summary>
		int Page {
			get;
		}
		/// <summary>
		/// Gets the maximum size of a page.
		/// </summary>
		int PageSize {
			get;
		}
		/// <summary>
		/// Gets the total number of items.
		/// </summary>
		int TotalCount {
			get;
		}
	}
}
namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Indicates that an object can be converted to a visual representation.
	/// </summary>
	public interface IVisualizable {
		/// <summary>
		/// Renders the visual representation of this object as a bitmap of a given size.
		/// </summary>
		/// <param name="maxWidth">Maximum width of the resulting bitmap.</param>
		/// <param name="maxHeight">Maximum height of the resulting bitmap.</param>
		/// <returns>Asynchronous operation that returns a bitmap image representing this instance.</returns>
		Task<BitmapSource> RenderToBitmapAsync( double maxWidth, double maxHeight );
	}
}
namespace FirstFloor.XamlSpy.Services {
	/// <summary>
	/// Represents a named service that is associated with a remote application.
	/// </summary>
	public interface IAppService : INamedService {
		/// <summary>
		/// Gets or sets the associated application model.
		/// </summary>
		RemoteApp App {
			get;
			set;
		}
	}
}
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
namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Represents a collection of members of an object.
	/// </summary>
	public partial class RemoteObjectMemberDictionary : MemberDictionary {
		/// <summary>
		/// Enumerates members whose keys have not been seen yet.
		/// </summary>
		private static IEnumerable<Member> EnumerateMembers( Dictionary<string, MemberDefinition> primaryMembers, ICollection<string> seenKeys, Dictionary<string, MemberDefinition> secondaryMembers ) {
			foreach( var pair in primaryMembers ) {
				if( !seenKeys.Contains( pair.Key ) ) {
					yield return new Member( pair.Value, null );
				}
			}
			if( secondaryMembers != null ) {
				foreach( var pair in secondaryMembers ) {
					if( !seenKeys.Contains( pair.Key ) ) {
						yield return new Member( pair.Value, null );
					}
				}
			}
		}
	}
}
namespace FirstFloor.XamlSpy.Win32 {
	public static class ShellApi {
		private const uint FileAttributeNormal = 0x80;
		private const uint ShgfiIcon = 0x100, ShgfiTypeName = 0x400, ShgfiSmallIcon = 0x1, ShgfiUseFileAttributes = 0x10;

		/// <summary>
		/// Gets the shell's small icon and type name of a file, by its name alone (the file need not exist).
		/// </summary>
		public static ShellIcon GetSmallIconForPath( string path ) {
			var info = new ShellFileInfo();
			SHGetFileInfo( path, FileAttributeNormal, ref info, (uint)Marshal.SizeOf( info ), ShgfiIcon | ShgfiSmallIcon | ShgfiTypeName | ShgfiUseFileAttributes );
			return new ShellIcon( info.IconHandle, info.TypeName );
		}

		[DllImport( "shell32.dll", CharSet = CharSet.Unicode )]
		private static extern IntPtr SHGetFileInfo( string path, uint fileAttributes, ref ShellFileInfo info, uint size, uint flags );

		/// <summary>
		/// Reads an indirect string ("@{package? ms-resource://...}") from where it points.
		/// </summary>
		public static bool TryLoadIndirectString( string source, out string value ) {
			var buffer = new System.Text.StringBuilder( 1024 );
			value = SHLoadIndirectString( source, buffer, buffer.Capacity, IntPtr.Zero ) == 0 ? buffer.ToString() : null;
			return value != null;
		}

		[DllImport( "shlwapi.dll", CharSet = CharSet.Unicode )]
		private static extern int SHLoadIndirectString( string source, System.Text.StringBuilder output, int outputSize, IntPtr reserved );
#if Desktop
		/// <summary>
		/// Enumerates registered file extensions.
		/// </summary>
		/// <returns>A sequence of file extensions.</returns>
		public static IEnumerable<string> EnumerateFileTypes() {
			foreach( var fileType in Microsoft.Win32.Registry.ClassesRoot.GetSubKeyNames() ) {
				if( fileType.StartsWith( "." ) ) {
					yield return fileType.Trim();
				}
			}
		}
#endif
	}
}
namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Provides access to a remote object and its members.
	/// </summary>
	public interface IRemoteObject {						  

		/// <summary>
		/// Gets object identifier that can be used to refer to it form client applications
		/// </summary>
		ObjectIdentifier Id {
			get;
		}

		/// <summary>
		/// Gets object display name.
		/// </summary>
		string DisplayName {
			get;
		}

		string Name {
			get;
		}			  

		/// <summary>
		/// Gets a dictionary of members that define this object.
		/// </summary>
		/// <param name="includeAttached">Value indicating whether to include attached members.</param>
		/// <returns>Asynchronous operation that eventually produces a member collection.</returns>
		Task<RemoteObjectMemberDictionary> GetMembersAsync( bool? includeAttached = null );
	}
}
[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
internal struct ShellFileInfo {
	public IntPtr IconHandle;
	public int IconIndex;
	public uint Attributes;
	[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 260 )]
	public string DisplayName;
	[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 80 )]
	public string TypeName;
}
internal interface IDiagnosticsService : IService {
	void Initialize();
}
internal interface IByteReader : IDisposable {
	void TryReadByte( int index, out byte value );
	void UpdateByte( int index, ref byte value );
}
internal struct IntPair {
	public int First;
	public int Second;
}
internal interface IRefreshable {
	void Refresh();
}
internal interface ICursor {
	bool MoveNextItem();
	object GetCurrentItem();
	void Reset();
}
internal interface ICursorProvider {
	ICursor OpenCursor();
}
