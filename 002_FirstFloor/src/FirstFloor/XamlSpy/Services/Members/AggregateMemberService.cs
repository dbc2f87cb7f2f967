/*
 * Wraps another member service and forwards each member it overrides, the two properties included,
 * to that service unchanged. A subclass then overrides only the calls it wants to alter and keeps
 * the wrapped service's behaviour for the rest.
 */
using System.Collections.Generic;
namespace FirstFloor.XamlSpy.Services.Members {
	public abstract class AggregateMemberService : MemberService {
		private IMemberService baseService;
		public AggregateMemberService(IMemberService baseService) {
			// A null inner service is rejected here, so every forwarding call below can use it
			// without a null check.
			if(baseService == null) {
				throw new System.ArgumentNullException("baseService");
			}
			this.baseService = baseService;
		}
		public override bool IsDynamic {
			get { return baseService.IsDynamic; }
		}
		public override bool IsReadOnly {
			get { return baseService.IsReadOnly; }
		}
		public override IEnumerable<LocalMemberDefinition> GetDeclaredMemberDefinitions(LocalTypeDefinition typeDef) {
			return baseService.GetDeclaredMemberDefinitions(typeDef);
		}
		public override bool TryGetValue(object o, string name, out object value) {
			return baseService.TryGetValue(o, name, out value);
		}
		public override IEnumerable<LocalMember> GetMembers(object o, bool includeAttached) {
			return baseService.GetMembers(o, includeAttached);
		}
		public override void SetValue(object o, string name, object value) {
			baseService.SetValue(o, name, value);
		}
		public override void ClearValue(object o, string name) {
			baseService.ClearValue(o, name);
		}
		public override void Remove(object o, string name) {
			baseService.Remove(o, name);
		}
	}
}
