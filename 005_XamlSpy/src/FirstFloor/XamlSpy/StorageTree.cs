namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The storage tree of a remote app (its folders and files).
    /// </summary>
    public class StorageTree : DefaultRemoteTree
    {
        public StorageTree()
        {
        }

        protected override DefaultRemoteTreeObject CreateObject(_TreeObject o)
        {
            return new StorageObject(this, o);
        }
    }
}
