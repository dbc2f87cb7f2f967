using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy {
	/// <summary>
	/// Represents an abstract base class of member dictionaries.
	/// </summary>
	public abstract class MemberDictionary : IEnumerable<Member> {
		private bool __readOnly;
		private Dictionary<string, Member> __byName = new Dictionary<string, Member>();
		private Dictionary<MemberDefinition, Member> __byDef = new Dictionary<MemberDefinition, Member>();

		/// <summary>
		/// Initializes a new and empty member dictionary. The class is abstract and must be sub-classed.
		/// </summary>
		protected MemberDictionary() { }

		/// <summary>
		/// Gets the depth of the member dictionary.
		/// </summary>
		public virtual int Depth { get { return 0; } }

		/// <summary>
		/// Sets a member internally.
		/// </summary>
		/// <param name="member">The member instance.</param>
		protected void SetInternal(Member member) {
			if (member == null) throw new ArgumentNullException(ResourceStrings.aci(-775512248));

			// The old entry is removed first so that any definition index it held does not linger
			// when a different definition replaces it.
			this.RemoveInternal(member.MemberName);
			this.__byName[member.MemberName] = member;
			if (member.MemberDefinition != null) {
				// Dynamic members are indexed only by name.
				this.__byDef[member.MemberDefinition] = member;
			}
		}

		/// <summary>
		/// Sets a range of members using <see cref="SetInternal(Member)"/>.
		/// </summary>
		/// <param name="members">The members.</param>
		protected void SetRangeInternal(IEnumerable<Member> members) {
			if (members == null) throw new ArgumentNullException(ResourceStrings.aci(-775512249));

			// Later members with the same name replace earlier ones.
			foreach (var x in members) {
				this.SetInternal(x);
			}
		}

		/// <summary>
		/// Removes a member internally.
		/// </summary>
		/// <param name="memberName">The name of the member to remove.</param>
		protected void RemoveInternal(string memberName) {
			Member member;
			// An unknown name is ignored and nothing is thrown.
			if (this.__byName.TryGetValue(memberName, out member)) {
				this.__byName.Remove(memberName);
				if (member.MemberDefinition != null) {
					this.__byDef.Remove(member.MemberDefinition);
				}
			}
		}

		/// <summary>
		/// Removes a member internally.
		/// </summary>
		/// <param name="memberDef">The definition of member to remove.</param>
		protected void RemoveInternal(MemberDefinition memberDef) {
			Member member;
			if (this.__byDef.TryGetValue(memberDef, out member)) {
				this.__byDef.Remove(memberDef);
				// Also drops the name entry, keeping both maps consistent.
				this.__byName.Remove(member.MemberName);
			}
		}

		/// <summary>
		/// Clears the whole collection right away.
		/// </summary>
		protected void ClearInternal() {
			this.__byDef.Clear();
			this.__byName.Clear();
		}

		/// <summary>
		/// Throws an <see cref="NotSupportedException"/> exception if <see cref="IsReadOnly"/> is true.
		/// </summary>
		protected void ThrowIfReadOnly() {
			if (this.IsReadOnly) {
				throw new NotSupportedException(ErrorMessages.nc());
			}
		}

		/// <summary>
		/// Sets the instance read-only.
		/// </summary>
		public void SetReadOnly() {
			// Only the public SetValue methods check this flag; the internal setters still work
			// afterwards.
			this.IsReadOnly = true;
		}

		/// <summary>
		/// Gets the number of members in the collection.
		/// </summary>
		public int Count { get { return __byName.Count; } }

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly { get { return __readOnly; } protected set { this.__readOnly = value; } }

		/// <summary>
		/// Gets a member by its name.
		/// </summary>
		/// <param name="memberName">The name of the member.</param>
		public Member this[string memberName] { get { return __byName[memberName]; } }

		/// <summary>
		/// Gets a member by its definition.
		/// </summary>
		/// <param name="memberDefinition">The member definition.</param>
		public Member this[MemberDefinition memberDefinition] { get { return __byDef[memberDefinition]; } }

		/// <summary>
		/// Tries to get a member.
		/// </summary>
		/// <param name="memberName">The name of the member.</param>
		/// <param name="member">The member instance if found.</param>
		/// <returns>Returns true if member was found, otherwise false.</returns>
		public bool TryGetMember(string memberName, out Member member) {
			return this.__byName.TryGetValue(memberName, out member);
		}

		#region API

		/// <summary>
		/// Sets a dynamic member value.
		/// </summary>
		/// <param name="memberName">The member name, cannot be null.</param>
		/// <param name="value">The member value.</param>
		public virtual void SetValue(string memberName, object value) {
			this.ThrowIfReadOnly();

			var member = new Member(memberName, value);
			this.SetInternal(member);
		}

		/// <summary>
		/// Sets a member value. If the member does not exist it is created.
		/// </summary>
		/// <param name="memberDef">The member definition, cannot be null.</param>
		/// <param name="value">The member value.</param>
		public virtual void SetValue(MemberDefinition memberDef, object value) {
			this.ThrowIfReadOnly();

			var member = new Member(memberDef, value);
			this.SetInternal(member);
		}

		/// <summary>
		/// Gets an object enumerator.
		/// </summary>
		/// <returns>Returns the collection member enumerator.</returns>
		public IEnumerator<Member> GetEnumerator() {
			// Enumeration order follows the name dictionary and is not guaranteed.
			return __byName.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return __byName.Values.GetEnumerator();
		}

		#endregion
	}
}
