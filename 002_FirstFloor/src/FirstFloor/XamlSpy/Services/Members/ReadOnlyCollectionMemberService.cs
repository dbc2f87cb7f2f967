/*
 * Exposes any enumerable as a read-only, dynamic list of items whose members are named by their
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Services.Members {
	internal class ReadOnlyCollectionMemberService : MemberService {

		#region Properties

		public override bool IsDynamic {
			get {
				return true;
			}
		}

		public override bool IsReadOnly {
			get {
				return true;
			}
		}

		#endregion

		public override bool TryGetValue(object o, string name, out object value) {
			int index;
			// Lists are indexed directly. Other enumerables are walked once to count and again to
			// reach the element, and an out-of-range index returns false.
			if (TryParseMemberKeyIndex(name, out index)) {
				var list = o as IList;
				if (list != null && index >= 0 && index < list.Count) {
					value = list[index];
					return true;
				}

				IEnumerable<object> enumerable = o.Cast<IEnumerable>().OfType<object>();
				if (index >= 0 && index < enumerable.Count()) {
					value = enumerable.ElementAt(index);
					return true;
				}
			}

			value = null;
			return false;
		}

		public override IEnumerable<LocalMember> GetMembers(object o, bool includeAttached) {
			IEnumerable enumerable = o.Cast<IEnumerable>();

			int count = 0;
			foreach (object value in enumerable) {
				string key = CreateMemberKey(count);
				yield return new LocalMember { MemberName = key, Value = value };

				// The count rises after each yield, so a limit of 3 lists items 0 to 2. A limit of
				// zero or less is never matched, so every item is listed.
				if (++count == Settings.Current.MaxDynamicMemberCount) {
					break;
				}
			}
		}
	}
}
