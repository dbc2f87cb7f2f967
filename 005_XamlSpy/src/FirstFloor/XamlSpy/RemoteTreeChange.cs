/*
 * Turns one internal tree-change record into a public, read-only description of a change: the
 * constructor copies its type, key, ancestor keys, affected count and new index into fields
 * exposed only through getters. The raw new object is kept unconverted and becomes a typed tree
 * object only when GetObjectAsync is called with a tree whose factory does the conversion.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy
{
    public class RemoteTreeChange
    {
        private _TreeObject _newObject;
        private TreeChangeType _type;
        private string _key;
        private ReadOnlyCollection<string> _ancestorKeys;
        private int _affectedCount;
        private int _newIndex;

        internal RemoteTreeChange(_TreeChange change)
        {
            this.SetAffectedCount(change.AffectedCount);
            this.SetKey(change.Key);
            // ReadOnlyCollection wraps the given list rather than copying it, and its constructor
            // throws if AncestorKeys is null.
            this.SetAncestorKeys(
                new ReadOnlyCollection<string>(change.AncestorKeys));
            this.SetType(change.Type);
            this.SetNewIndex(change.NewIndex);

            this._newObject = change.NewObject;
        }

        public TreeChangeType Type => this._type;

        private void SetType(TreeChangeType value)
        {
            this._type = value;
        }

        public string Key => this._key;

        private void SetKey(string value)
        {
            this._key = value;
        }

        public ReadOnlyCollection<string> AncestorKeys => this._ancestorKeys;

        private void SetAncestorKeys(ReadOnlyCollection<string> value)
        {
            this._ancestorKeys = value;
        }

        public int AffectedCount => this._affectedCount;

        private void SetAffectedCount(int value)
        {
            this._affectedCount = value;
        }

        public int NewIndex => this._newIndex;

        private void SetNewIndex(int value)
        {
            this._newIndex = value;
        }

        public Task<T> GetObjectAsync<T>(RemoteTree<T> tree) where T : IRemoteTreeObject
        {
            if (tree == null) { throw new ArgumentNullException("tree"); }
            // A removal has no new object to build, so the call fails for Remove changes and for
            // any change whose new object is null.
            if (this.Type == TreeChangeType.Remove || this._newObject == null)
                throw new InvalidOperationException();
            // Nothing is cached here; every call asks the tree's factory again.
            return tree.Factory.CreateObjectAsync(this._newObject);
        }
    }
}
