using System.Threading.Tasks;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// An object in a remote application, and its members. A member value that is itself an object
    /// knows the member dictionary it was read from.
    /// </summary>
    public class RemoteObject : Value, IRemoteObject
    {
        private _Object model;
        private ObjectIdentifier id;
        private RemoteObjectMemberDictionary ownerObject;

        internal RemoteObject(RemoteApp app, _Object model, RemoteObjectMemberDictionary ownerObject)
            : base(app, model)
        {
            this.model = model;
            this.ownerObject = ownerObject;
            if (model.Id != null)
                this.id = ObjectIdentifier.Create(model.Id);
        }

        /// <summary>
        /// Gets the identifier of the object; null for an object the app returned without one (the
        /// result of a method call).
        /// </summary>
        public ObjectIdentifier Id
        {
            get { return this.id; }
        }

        public string DisplayName
        {
            get { return this.model.DisplayName; }
        }

        public string Name
        {
            get { return this.model.Name; }
        }

        /// <summary>
        /// Returns the member dictionary this object is a value of, or null.
        /// </summary>
        internal RemoteObjectMemberDictionary GetOwnerObject()
        {
            return this.ownerObject;
        }

        public async Task<RemoteObjectMemberDictionary> GetMembersAsync(bool? includeAttached = null)
        {
            var members = new RemoteObjectMemberDictionary(this, includeAttached);
            await members.RefreshAsync();
            return members;
        }

        public override string ToString()
        {
            return this.model.ToString();
        }
    }
}
