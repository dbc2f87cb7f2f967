namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The object generation's half: an object by the scheme of its tree, its key there, and the
    /// path of a value inside it (null for the object itself). Two identifiers of the same object
    /// are equal.
    /// </summary>
    public partial class ObjectIdentifier
    {
        public string Scheme { get; private set; }

        public string Key { get; private set; }

        public string MemberPath { get; private set; }

        public static ObjectIdentifier Create(string scheme, string key)
        {
            return new ObjectIdentifier { Scheme = scheme, Key = key };
        }

        internal static ObjectIdentifier Create(_ObjectIdentifier id)
        {
            return new ObjectIdentifier { Scheme = id.Scheme, Key = id.Key, MemberPath = id.MemberPath };
        }

        /// <summary>
        /// Returns the identifier in the form the app reads.
        /// </summary>
        internal _ObjectIdentifier Serialize()
        {
            return new _ObjectIdentifier { Scheme = this.Scheme, Key = this.Key, MemberPath = this.MemberPath };
        }

        public override bool Equals(object obj)
        {
            var id = obj as ObjectIdentifier;
            return id != null &&
                this.DependencyId == id.DependencyId &&
                this.PropertyPath == id.PropertyPath &&
                this.Scheme == id.Scheme &&
                this.Key == id.Key &&
                this.MemberPath == id.MemberPath;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + this.DependencyId.GetHashCode();
                hash = hash * 23 + (this.PropertyPath ?? string.Empty).GetHashCode();
                hash = hash * 23 + (this.Scheme ?? string.Empty).GetHashCode();
                hash = hash * 23 + (this.Key ?? string.Empty).GetHashCode();
                hash = hash * 23 + (this.MemberPath ?? string.Empty).GetHashCode();
                return hash;
            }
        }
    }
}
