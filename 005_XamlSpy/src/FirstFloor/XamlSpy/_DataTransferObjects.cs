/*
 * Defines the DataContract classes whose instances go over the XamlSpy wire, each with one- or
 * two-letter contract and member names that keep the XML short. ArrayTypeCatalog registers every
 * exported type whose name starts with '_' and carries DataContract, together with its array type,
 * as a known type of its object serializer. That is what lets these classes travel inside
 * object-typed members such as _Request.Args and _Response.Result. Member names are scoped to
 * their own contract, so "i" or "c" can recur in several classes without a clash, but renaming any
 * of them breaks reading by the other side.
 */
using System;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy {
	[DataContract( Name = "r" )]
    public class _Rect {

		public _Rect() {
		
		}
		
		[DataMember( Name = "x" )]
		public double X {
			get;
			set;
		}
		
		[DataMember( Name = "y" )]
		public double Y {
			get;
			set;
		}
		
		[DataMember( Name = "w" )]
		public double Width {
			get;
			set;
		}
		
		[DataMember( Name = "h" )]
		public double Height {
			get;
			set;
		}
		
	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "rq" )]
    public class _Request {

		public _Request() {
		
		}
		
		[DataMember( Name = "i" )]
		public long RequestId {
			get;
			set;
		}
		
		[DataMember( Name = "o" )]
		public bool IsOneWay {
			get;
			set;
		}
		
		[DataMember( Name = "s" )]
		public string ServiceName {
			get;
			set;
		}
		
		[DataMember( Name = "m" )]
		public string MethodName {
			get;
			set;
		}
		
		/// <summary>
		/// Each element's runtime type must be among the serializer's known types (the transfer
		/// classes, their arrays, or the listed primitive arrays), or DataContractSerializer throws
		/// when writing.
		/// </summary>
		[DataMember( Name = "a" )]
		public object[] Args {
			get;
			set;
		}
		
		public override string ToString() {
			// For example, ServiceName "visual" and MethodName "M" give "visual.M"; a null part
			// contributes an empty string.
			return ServiceName + "." + MethodName;
		}
		
	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "rp" )]
    public class _Response {

		public _Response() {
		
		}
		
		/// <summary>
		/// Uses the same member name "i" and type as _Request.RequestId.
		/// </summary>
		[DataMember( Name = "i" )]
		public long RequestId {
			get;
			set;
		}
		
		/// <summary>
		/// Typed object, so the same known-type rule as _Request.Args applies to whatever is
		/// returned.
		/// </summary>
		[DataMember( Name = "r" )]
		public object Result {
			get;
			set;
		}
	
	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "s" )]
    public class _SelectionSettings {

		public _SelectionSettings() {

		}

		[DataMember( Name = "o" )]
		public SelectionOptions Options {
			get;
			set;
		}
		
		[DataMember( Name = "c" )]
		public uint Color {
			get;
			set;
		}

	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "tc" )]
	public class _TreeChange {

		public _TreeChange() {
		
		}

		[DataMember( Name = "a" )]
		public string[] AncestorKeys {
			get;
			set;
		}

		[DataMember( Name = "p" )]
		public string Key {
			get;
			set;
		}
		
		[DataMember( Name = "t" )]
		public TreeChangeType Type {
			get;
			set;
		}
		
		[DataMember( Name = "c" )]
		public int AffectedCount {
			get;
			set;
		}
		
		[DataMember( Name = "i" )]
		public int NewIndex {
			get;
			set;
		}
		
		[DataMember( Name = "o" )]
		public _TreeObject NewObject {
			get;
			set;
		}

	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "to" )]
	public class _TreeObject : _Object {

		public _TreeObject() {
		
		}
		
		[DataMember( Name = "c" )]
		public int DescendantCount {
			get;
			set;
		}
		
		[DataMember( Name = "l" )]
		public bool IsLeaf {
			get;
			set;
		}
		
		[DataMember( Name = "s" )]
		public string SourceInfo {
			get;
			set;
		}
		
		[DataMember( Name = "d" )]
		public int Depth {
			get;
			set;
		}
		
	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "toc" )]
	public class _TreeObjectCollectionPage {

		public _TreeObjectCollectionPage() {
		
		}
		
		[DataMember( Name = "p" )]
		public int Page {
			get;
			set;
		}
		
		[DataMember( Name = "s" )]
		public int PageSize {
			get;
			set;
		}
		
		[DataMember( Name = "c" )]
		public int TotalCount {
			get;
			set;
		}
		
		[DataMember( Name = "pp" )]
		public string ParentKey {
			get;
			set;
		}
		
		/// <summary>
		/// Serializable as _TreeObject[] because the catalog adds the array type of each transfer
		/// class as a known type.
		/// </summary>
		[DataMember( Name = "i" )]
		public _TreeObject[] Items {
			get;
			set;	
		}
		
	}
	
}

namespace FirstFloor.XamlSpy {
	
	[DataContract( Name = "td" )]
	public class _TypeDefinition {

		public _TypeDefinition() {
		
		}
		
		[DataMember( Name = "i" )]
		public int Id {
			get;
			set;
		}
		
		[DataMember( Name = "b" )]
		public int[] BaseTypeIds {
			get;
			set;
		}
		
		[DataMember( Name = "t" )]
		public string Name {
			get;
			set;
		}
		
		[DataMember( Name = "n" )]
		public string Namespace {
			get;
			set;
		}
		
		[DataMember( Name = "a" )]
		public string AssemblyFullName {
			get;
			set;
		}		
		
		[DataMember( Name = "v" )]
		public string[] StandardValues {
			get;
			set;
		}

		[DataMember( Name = "x" )]
		public bool StandardValuesExclusive {
			get;
			set;
		}

		[DataMember( Name = "f" )]
		public TypeDefinitionFeatures Features {
			get;
			set;
		}		

		/// <summary>
		/// For example, Namespace "System.Windows" and Name "Point" give "System.Windows.Point".
		/// </summary>
		public override string ToString() {
			return Namespace + "." + Name;
		}
		
	}
	
}

namespace FirstFloor.XamlSpy {

	/// <summary>
	/// Without a Name, the contract takes the class name "_Value". Since it is abstract, only
	/// derived instances are ever written, each carrying TypeId as "t".
	/// </summary>
	[DataContract]
    public abstract class _Value {

        protected _Value() {

        }

		[DataMember( Name = "t" )]
        public int TypeId {
            get;
            set;
        }
	}    
    
}
