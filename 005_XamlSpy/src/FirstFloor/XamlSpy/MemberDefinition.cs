using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Represents a definition of an object member or property.
	/// </summary>
	public class MemberDefinition {
		private string __name;
		private string __displayName;
		private string __category;
		private string __description;
		private bool __readOnly;
		private object __default;

		private TypeDefinition __memberType;
		private TypeDefinition __declType;

		/// <summary>
		/// Creates an empty member definition. Cannot be instantiated directly.
		/// </summary>
		protected MemberDefinition() { }

		/// <summary>
		/// Gets the member name.
		/// </summary>
		public string MemberName { get { return __name; } protected set { __name = value; } }

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public string DisplayName { get { return __displayName; } protected set { __displayName = value; } }

		/// <summary>
		/// Gets the category the member belongs to.
		/// </summary>
		public string Category { get { return __category; } protected set { __category = value; } }

		/// <summary>
		/// Gets the member description.
		/// </summary>
		public string Description { get { return __description; } protected set { __description = value; } }

		/// <summary>
		/// Gets a value indicating if the member is read-only.
		/// </summary>
		public bool IsReadOnly { get { return __readOnly; } protected set { __readOnly = value; } }

		/// <summary>
		/// Gets the default value of the member.
		/// </summary>
		public object DefaultValue { get { return __default; } protected set { __default = value; } }

		/// <summary>
		/// Gets the type definition of the member.
		/// </summary>
		public TypeDefinition MemberTypeDefinition { get { return __memberType; } protected set { __memberType = value; } }

		/// <summary>
		/// Gets the type definition that declared the member.
		/// </summary>
		public TypeDefinition DeclaringTypeDefinition { get { return __declType; } protected set { __declType = value; } }

		/// <summary>
		/// Gets the string representation of the member, that is its name.
		/// </summary>
		/// <returns>Returns member name.</returns>
		public override string ToString() {
			// Can return null for a subclass that never assigns a name.
			return this.MemberName;
		}

		/// <summary>
		/// Creates a dynamic member definition.
		/// </summary>
		/// <param name="memberName">The name of the member the definition defines.</param>
		/// <param name="displayName">An optional display name.</param>
		/// <param name="category">An optional member category.</param>
		/// <param name="description">An optional description of what the member does.</param>
		/// <param name="isReadOnly">An optional value specifying if the member is read-only.</param>
		/// <param name="defaultValue">An optional default value.</param>
		/// <returns>Returns a new member definition instance.</returns>
		public static MemberDefinition Create(string memberName, string displayName = null, string category = null, string description = null, bool isReadOnly = false, object defaultValue = null) {
			// Only the name is required; the type definitions stay null on definitions made here.
			if (memberName == null) throw new ArgumentNullException(ResourceStrings.aci(-775512227));

			return new MemberDefinition {
				Category = category,
				DefaultValue = defaultValue,
				Description = description,
				DisplayName = displayName,
				IsReadOnly = isReadOnly,
				MemberName = memberName
			};
		}
	}
}
