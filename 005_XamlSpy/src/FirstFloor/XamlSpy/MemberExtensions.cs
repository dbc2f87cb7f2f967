using System;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Extensions for member and member-related classes and constructs.
	/// </summary>
	public static class MemberExtensions {
		/// <summary>
		/// Gets a value indicating if the member is an attached property. In order for this method to
		/// function properly the member must be defined within the member definition.
		/// </summary>
		/// <param name="member">The member this extension method is invoked on.</param>
		/// <returns>Returns true if the member is an attached property.</returns>
		public static bool IsAttachedProperty(this Member member) {
			if (member == null) throw new ArgumentNullException(ResourceStrings.aci(-775512206));

			// Only remote object definitions carry attached information; any other definition
			// counts as not attached.
			var tree = member.MemberDefinition as RemoteObjectMemberDefinition;
			return tree != null && tree.IsAttached;
		}

		/// <summary>
		/// Gets a value indicating if the member is 'dynamic', that is it has no predefined member
		/// definition.
		/// </summary>
		/// <param name="member">The member this extension method is invoked on.</param>
		/// <returns>Returns true if the member is a dynamic member.</returns>
		public static bool IsDynamic(this Member member) {
			if (member == null) throw new ArgumentNullException(ResourceStrings.aci(-775512215));

			return member.MemberDefinition == null;
		}

		/// <summary>
		/// Gets a value indicating if the member value represents a value equal to default value. If
		/// there's no predefined member definition false is returned.
		/// </summary>
		/// <param name="member">The member this extension method is invoked on.</param>
		/// <returns>Returns true if the member value is equal to default value defined on its
		/// predefined member definition.</returns>
		public static bool HasDefaultValue(this Member member) {
			if (member == null) throw new ArgumentNullException(ResourceStrings.aci(-775512215));

			if (member.MemberDefinition != null) {
				// A null default matches only a null value, which avoids calling Equals on null.
				if (member.MemberDefinition.DefaultValue == null) {
					return member.Value == null;
				} else {
					// Uses the default value's Equals, so boxed values of different numeric types,
					// such as int 0 and double 0, do not match.
					return member.MemberDefinition.DefaultValue.Equals(member.Value);
				}
			} else {
				// dynamic members do not have definition, thus no comparison can be made
				return false;
			}
		}
	}
}
