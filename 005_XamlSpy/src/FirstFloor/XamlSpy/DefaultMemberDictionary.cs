/*
 * Member dictionary whose remove and clear calls first check the read-only flag set at
 * construction, then call the base class's internal versions.
 */
namespace FirstFloor.XamlSpy
{
	public class DefaultMemberDictionary : MemberDictionary
	{
		public DefaultMemberDictionary(bool isReadOnly = false)
		{
			base.IsReadOnly = isReadOnly;
		}

		public void Remove(string memberName)
		{
			base.ThrowIfReadOnly();
			base.RemoveInternal(memberName);
		}

		public void Remove(MemberDefinition memberDef)
		{
			base.ThrowIfReadOnly();
			base.RemoveInternal(memberDef);
		}

		public void Clear()
		{
			base.ThrowIfReadOnly();
			base.ClearInternal();
		}
	}
}
