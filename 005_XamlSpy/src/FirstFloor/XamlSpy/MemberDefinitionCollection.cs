using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Represents a collection of member definitions.
	/// </summary>
	public class MemberDefinitionCollection : ReadOnlyCollection<MemberDefinition> {
		/// <summary>
		/// Wraps the list without copying it, so later changes to that list show through this
		/// collection.
		/// </summary>
		internal MemberDefinitionCollection(IList<MemberDefinition> list) : base(list) { }

		/// <summary>
		/// Gets an empty member definition collection.
		/// </summary>
		public static MemberDefinitionCollection Empty() {
			// A new instance is returned on each call.
			return new MemberDefinitionCollection(new MemberDefinition[0]);
		}
	}
}
