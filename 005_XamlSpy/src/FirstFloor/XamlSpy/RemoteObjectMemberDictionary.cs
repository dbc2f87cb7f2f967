using FirstFloor.XamlSpy.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents a proxy RemoteObject's member dictionary.
    /// </summary>
    public partial class RemoteObjectMemberDictionary : MemberDictionary
    {
        private int depth;
        private bool includeAttachedProperties;
        private RemoteObject owner;
        private bool isRefreshing;

        internal RemoteObjectMemberDictionary(RemoteObject owner, bool? includeAttachedProperties)
        {
            this.SetOwner(owner);
            // The depth is one more than the owning object's depth, so top-level dictionaries stay
            // at zero and nested ones count down the object graph.
            if (owner.GetOwnerObject() != null)
                this.depth = owner.GetOwnerObject().Depth + 1;

            // A null argument selects the default: attached properties are included only for
            // visual types at depth zero. Depth must already be set above for this test to work.
            if (!includeAttachedProperties.HasValue)
            {
                TypeDefinition definition1 = owner.TypeDefinition;
                this.SetIncludeAttachedProperties(definition1.IsVisual && this.Depth == 0);
            }
            else
            {
                this.SetIncludeAttachedProperties(includeAttachedProperties.Value);
            }
        }

        /// <summary>
        /// Defines whether attached properties are included in this instance.
        /// </summary>
        /// <value>
        /// true if include attached properties is included in the member
        /// list; otherwise, false.
        /// </value>
        public bool IncludeAttachedProperties => this.includeAttachedProperties;

        private void SetIncludeAttachedProperties(bool value)
        {
            this.includeAttachedProperties = value;
        }

        /// <summary>
        /// Gets the depth, which is the owning object's depth plus one, or zero if there is no owning object.
        /// </summary>
        public override int Depth => this.depth;

        /// <summary>
        /// Gets the RemoteObject that owns this instance.
        /// </summary>
        /// <value>
        /// The RemoteObject that owns this instance.
        /// </value>
        public RemoteObject Owner => this.owner;

        private void SetOwner(RemoteObject value)
        {
            this.owner = value;
        }

        internal bool IsRefreshing()
        {
            return this.isRefreshing;
        }

        private void SetRefreshing(bool value)
        {
            this.isRefreshing = value;
        }

        /// <summary>
        /// Adds a new member instance with a value.
        /// </summary>
        /// <param name="memberDef">The member definition.</param>
        /// <param name="value">The member value.</param>
        public void AddLocalValue(MemberDefinition memberDef, object value)
        {
            base.SetInternal(new Member(memberDef, value));
        }

        /// <summary>
        /// This API is unsupported, use <see cref="M:SetValueAsync(System.String,System.String)"/> instead.
        ///</summary>
        /// <param name="memberName">This parameter is unused.</param>
        /// <param name="value">This parameter is unused.</param>
        /// <exception cref="T:System.NotSupportedException">
        /// </exception>
        public override void SetValue(string memberName, object value)
        {
            // Members cannot be set synchronously because changes go through the remote app, so
            // both overloads always throw.
            throw new NotSupportedException(ErrorMessages.Unsupported_MemberDictionarySetValueSync());
        }

        /// <summary>
        /// This API is unsupported, use <see cref="M:SetValueAsync(System.String,System.String)"/> instead.
        /// </summary>
        /// <param name="memberDef">This parameter is unused.</param>
        /// <param name="value">This parameter is unused.</param>
        /// <exception cref="T:System.NotSupportedException">
        /// </exception>
        public override void SetValue(MemberDefinition memberDef, object value)
        {
            throw new NotSupportedException(ErrorMessages.Unsupported_MemberDictionarySetValueSync());
        }

        /// <summary>
        /// Asynchronously attempts to change the given member's value.
        /// </summary>
        /// <param name="name">The name of the member to set.</param>
        /// <param name="value">The XAML string value to set.</param>
        /// <returns>
        /// 	A task that, when executed successfully, changes the specified member's value
        ///     to the given one.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">The member is read-only.</exception>
        public async Task SetValueAsync(string name, string value)
        {
            // The read-only check runs before any remote call. Because the method is async, the
            // InvalidOperationException surfaces through the returned task rather than at the call
            // site.
            this.ThrowIfMemberReadOnly(name);
            await this.Owner.App.GetAppService<ObjectServiceProxy>().SetMemberValue(this, name, value);
        }

        /// <summary>
        /// Asynchronously attempts to set the given member's value to its default, if there is one.
        /// </summary>
        /// <param name="name">The name of the member to set.</param>
        /// <returns>
        /// 	A task that, when executed successfully, changes the specified member's value
        ///     to the default one.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">The member is read-only.</exception>
        public async Task ClearValueAsync(string name)
        {
            // A read-only member is rejected here before its value is cleared.
            this.ThrowIfMemberReadOnly(name);
            await this.Owner.App.GetAppService<ObjectServiceProxy>().ClearMemberValue(this, name);
        }

        /// <summary>
        /// Asynchronously attempts to remove the given local member.
        /// </summary>
        /// <param name="name">The name of the member to remove.</param>
        /// <returns>
        /// 	A task that, when executed successfully, will remove the specified local member.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">Remove can be called only on dynamically typed instances.</exception>
        public async Task RemoveAsync(string name)
        {
            // A null name skips the per-member check, so only the whole dictionary's read-only
            // state is tested.
            this.ThrowIfMemberReadOnly(null);
            // Removal is allowed only when the owner's type is dynamic, and this check runs before
            // the remote call.
            this.EnsureDynamicType();
            await this.Owner.App.GetAppService<ObjectServiceProxy>().RemoveMember(this, name);
        }

        /// <summary>
        /// Asynchronously attempts to reload the element's members.
        /// </summary>
        /// <returns>
        /// 	A task that, when executed successfully, reloads element's members.
        /// </returns>
        public async Task RefreshAsync()
        {
            // The flag is set before awaiting, so IsRefreshing reports true while the reload is in
            // progress.
            this.SetRefreshing(true);
            try
            {
                await this.Owner.App.GetAppService<ObjectServiceProxy>().LoadMembers(this);
            }
            finally
            {
                this.SetRefreshing(false);
            }
        }

        private void ThrowIfMemberReadOnly(string memberName)
        {
            this.ThrowIfReadOnly();
            Member member1;
            // A member that is absent or has no definition is not treated as read-only, so the
            // call goes ahead.
            if (((memberName != null) && base.TryGetMember(memberName, out member1)) &&
                ((member1.MemberDefinition != null) && member1.MemberDefinition.IsReadOnly))
            {
                throw new InvalidOperationException(
                    TextFormatter.Format(ErrorMessages.Unsupported_MemberDictionarySetReadOnlyValue(),
                        new object[] { memberName }));
            }
        }

        private void EnsureDynamicType()
        {
            if (!this.Owner.TypeDefinition.IsDynamic)
            {
                throw new InvalidOperationException(ErrorMessages.Unsupported_MemberDictionaryRemove());
            }
        }

        internal async Task SetRangeAsync(Member[] members)
        {
            // Get type definition where those members are defined.
            if (members != null)
            {
                // A null array leaves the current contents untouched. Otherwise the type's members
                // are fetched first so each incoming member can be bound to its definition.
                var typeMembers = await this.Owner.TypeDefinition.GetMembersByNameAsync();

                var definedMembers = new HashSet<string>();
                var service = this.Owner.App.GetAppService<ObjectServiceProxy>();
                Dictionary<string, MemberDefinition> attachedProperties = null;
                if (this.IncludeAttachedProperties)
                    attachedProperties = await service.GetMembersByName();

                // Type members take precedence over attached properties that have the same name.
                foreach (var member in members)
                {
                    // The name is recorded even when no definition is found, so that member is not
                    // added a second time below.
                    definedMembers.Add(member.MemberName);
                    MemberDefinition def;
                    if (typeMembers.TryGetValue(member.MemberName, out def))
                        member.SetMemberDefinition(def);
                    else if (attachedProperties != null && attachedProperties.TryGetValue(member.MemberName, out def))
                        member.SetMemberDefinition(def);
                }

                // Definitions without an incoming value are appended as empty members. For
                // example, incoming {Width}, type members {Width, Height} and one attached
                // property A give Width (with its value), Height and A.
                members = members.Concat(EnumerateMissingMembers(definedMembers, typeMembers, attachedProperties)).ToArray();

                // Clearing and refilling happen after every await, so the contents are replaced in
                // one synchronous step.
                this.ClearInternal();
                this.SetRangeInternal(members);
            }
        }

        // Returns a member for each definition whose name has not been seen yet.
        private static IEnumerable<Member> EnumerateMissingMembers(HashSet<string> seenKeys, Dictionary<string, MemberDefinition> primaryMembers, Dictionary<string, MemberDefinition> secondaryMembers)
        {
            // This is lazy: names are checked only when enumerated, and type members come before
            // attached ones.
            foreach (var member in primaryMembers.Values.Where(p => !seenKeys.Contains(p.MemberName))) yield return new Member(member);
            if (secondaryMembers != null)
            {
                foreach (var member in secondaryMembers.Values.Where(p => !seenKeys.Contains(p.MemberName))) yield return new Member(member);
            }
        }
    }
}
