/*
 * Pairs a path string with a flag saying whether that path is in temporary storage. Both values
 * are set once by the constructor and can only be read afterwards.
 */
namespace FirstFloor.XamlSpy.IO
{
    public class LocalPath
    {
        private string path;
        private bool inTempStorage;

        /// <summary>
        /// The path is not checked, so a null or empty path is stored as given.
        /// </summary>
        public LocalPath(string path, bool inTempStorage)
        {
            this.Path = path;
            this.InTempStorage = inTempStorage;
        }

        public string Path
        {
            get { return path; }
            private set { path = value; }
        }

        public bool InTempStorage
        {
            get { return inTempStorage; }
            private set { inTempStorage = value; }
        }
    }
}
