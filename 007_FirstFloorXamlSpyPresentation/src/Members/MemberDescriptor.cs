using System;
using System.Globalization;
using System.Threading.Tasks;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation.Members
{
    /// <summary>
    /// One member of the selected node as the member grid shows and edits it. A new value goes to
    /// the member dictionary: a remote object's members are set in the app, as text.
    /// </summary>
    public class MemberDescriptor : NotifyPropertyChanged
    {
        private readonly MemberDictionary dictionary;
        private Member member;
        private string error;

        public MemberDescriptor(MemberDictionary dictionary, Member member)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");
            if (member == null) throw new ArgumentNullException("member");
            this.dictionary = dictionary;
            this.member = member;
        }

        public Member Member
        {
            get { return this.member; }
        }

        public string Name
        {
            get { return this.member.MemberName; }
        }

        public string DisplayName
        {
            get
            {
                var definition = this.member.MemberDefinition;
                return definition == null || string.IsNullOrEmpty(definition.DisplayName) ? this.member.MemberName : definition.DisplayName;
            }
        }

        public string Category
        {
            get { return this.member.MemberDefinition == null ? null : this.member.MemberDefinition.Category; }
        }

        public string Description
        {
            get { return this.member.MemberDefinition == null ? null : this.member.MemberDefinition.Description; }
        }

        public bool IsAttached
        {
            get { return this.member.IsAttachedProperty(); }
        }

        public bool IsReadOnly
        {
            get { return this.dictionary.IsReadOnly || (this.member.MemberDefinition != null && this.member.MemberDefinition.IsReadOnly); }
        }

        /// <summary>
        /// Gets the member's value; setting it starts <see cref="SetValueAsync"/>.
        /// </summary>
        public object Value
        {
            get { return this.member.Value; }
            set { var task = SetValueAsync(value); }
        }

        /// <summary>
        /// Gets the message of the last edit that failed, or null.
        /// </summary>
        public string Error
        {
            get { return this.error; }
            private set
            {
                if (this.error != value)
                {
                    this.error = value;
                    OnPropertyChanged("Error");
                }
            }
        }

        public async Task SetValueAsync(object value)
        {
            try
            {
                var remote = this.dictionary as RemoteObjectMemberDictionary;
                if (remote != null)
                {
                    await remote.SetValueAsync(this.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                else if (this.member.MemberDefinition != null)
                {
                    this.dictionary.SetValue(this.member.MemberDefinition, value);
                }
                else
                {
                    this.dictionary.SetValue(this.Name, value);
                }
                this.Error = null;
            }
            catch (Exception ex)
            {
                this.Error = ex.GetRootCauseMessage();
            }

            Member updated;
            if (this.dictionary.TryGetMember(this.Name, out updated))
            {
                this.member = updated;
            }
            OnPropertyChanged("Value");
        }
    }
}
