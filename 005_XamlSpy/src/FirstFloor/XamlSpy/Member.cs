using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Represents a pair of <see cref="MemberDefinition"/> and its actual value.
	/// </summary>
	public class Member {
		private MemberDefinition __definition;
		private string __name;
		private object __value;

		/// <summary>
		/// Initializes a new member with a dynamic member name.
		/// </summary>
		/// <param name="memberName">The member name.</param>
		/// <param name="value">The member value.</param>
		public Member(string memberName, object value) {
			if (memberName == null) throw new ArgumentNullException(ResourceStrings.aci(-775512397));

			// With no definition the member is dynamic, as IsDynamic reports.
			this.SetMemberDefinition(null);
			this.MemberName = memberName;
			this.Value = value;
		}

		/// <summary>
		/// Initializes a new member with a predefined member definition and a value or an optional
		/// default value of the member.
		/// </summary>
		/// <param name="memberDef">The member definition, cannot be null.</param>
		/// <param name="value">The member value, if not set the default value will be used.</param>
		public Member(MemberDefinition memberDef, object value = null) {
			if (memberDef == null) throw new ArgumentNullException(ResourceStrings.aci(-775512402));

			this.SetMemberDefinition(memberDef);
			this.MemberName = memberDef.MemberName;
			// A null value falls back to the default, so a null cannot be stored explicitly when
			// the definition has a non-null default.
			this.Value = value ?? memberDef.DefaultValue;
		}

		/// <summary>
		/// Gets the member definition. Can be null if member name was not defined with member
		/// definition.
		/// </summary>
		public MemberDefinition MemberDefinition { get { return __definition; } }

		/// <summary>
		/// Internal so that assembly code can attach or swap the definition after construction;
		/// MemberName is not updated to match.
		/// </summary>
		internal void SetMemberDefinition(MemberDefinition memberDef) {
			__definition = memberDef;
		}

		/// <summary>
		/// Gets the member name.
		/// </summary>
		public string MemberName { get { return __name; } private set { __name = value; } }

		/// <summary>
		/// Gets the member value.
		/// </summary>
		public object Value { get { return __value; } private set { __value = value; } }

		/// <summary>
		/// Gets the stringified member name.
		/// </summary>
		/// <returns>Returns member name and value as a string.</returns>
		public override string ToString() {
			return this.MemberName + ResourceStrings.aci(-775512411) + this.Value;
		}
	}
}
