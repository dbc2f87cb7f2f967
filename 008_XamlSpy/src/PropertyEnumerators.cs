/*
 * Splits a type's members by azp(). GetClassMembers yields those where it is true and
 * GetPolymorphicMembers those where it is false, each only when kd(type) holds.
 */
using System;
using System.Collections.Generic;
using FirstFloor.XamlSpy;

internal static partial class PropertyEnumerators {
	
	static IEnumerable<MemberDescriptor> GetClassMembers(Type type) {
		if (type == null)
			throw new ArgumentNullException(StringResources.ym(-1524102877));
		
		// Types declared in this assembly yield no class members.
		if (kd(type) && type.Assembly != typeof(PropertyEnumerators).Assembly) {
			var info = TypeInfoProvider.ju(type);
			foreach (MemberDescriptor member in info.auu())
				if (member.azp()) {
					yield return member;
				}
		}
	}
	
	static IEnumerable<MemberDescriptor> GetPolymorphicMembers(Type type, bool includeAll) {
		if (type == null)
			throw new ArgumentNullException(StringResources.ym(-1524102877));
		
		if (kd(type)) {
			var info = TypeInfoProvider.ju(type);
			IEnumerable<MemberDescriptor> members;
			// includeAll switches the source from auu() to jv().
			if (!includeAll)
				members = info.auu();
			else
				members = info.jv();
			
			foreach (MemberDescriptor member in members)
				if (!member.azp()) {
					yield return member;
				}
		}
	}
}
