using System.IO;
using System.Xml;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Describes how to connect to the XAML Spy.
    /// </summary>
    public class XamlSpyConfig
    {
        /// <summary>
        /// Holds the config if it has been loaded.
        /// </summary>
        private static XamlSpyConfig current;

        /// <summary>
        /// Ensures that we don't try to load it twice.
        /// </summary>
        private static bool loaded = false;

        /// <summary>
        /// Reads the first "spy" and "service" elements in document order. A missing port makes
        /// int.Parse throw.
        /// </summary>
        private XamlSpyConfig(Stream stream)
        {
            using (var reader = XmlReader.Create(stream))
            {
                reader.ReadToFollowing("spy");
                LocalFileSource = reader.GetAttribute("localFileSource");
                reader.ReadToFollowing("service");
                this.ServiceAddress = reader.GetAttribute("address");
                this.ServicePort = int.Parse(reader.GetAttribute("port"));
                this.Password = reader.GetAttribute("password");
            }
        }

        public string ServiceAddress { get; private set; }

        public int ServicePort { get; private set; }

        internal string Password { get; private set; }
        
        public string LocalFileSource { get; private set; }

        /// <summary>
        /// Loading is tried once only. This getter always returns null and never reads a stream.
        /// </summary>
        public static XamlSpyConfig Current
        {
            get
            {
                if (current == null && !loaded)
                {
                    loaded = true;
                    current = null;
                }

                return current;
            }
        }
    }
}
