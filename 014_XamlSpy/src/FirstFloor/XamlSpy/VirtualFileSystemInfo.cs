using System;
using System.IO;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Contains XamlSpy virtual file system data.
    /// </summary>
    [DataContract(Name = "fs")]
    public class VirtualFileSystemInfo
    {
        private Guid guid;

        #region Properties

        /// <summary>
        /// Tells this file system from others on this side, for the local copies of its files: one
        /// per instance, made when first asked for (a received instance is made without a constructor).
        /// </summary>
        public Guid Guid
        {
            get
            {
                if (guid == Guid.Empty)
                {
                    guid = Guid.NewGuid();
                }
                return guid;
            }
        }

        /// <summary>
        /// Gets and sets the identifier.
        /// </summary>
        [DataMember(Name = "i")]
        public int? Identifier { get; set; }

        /// <summary>
        /// Gets and sets the name of the file system.
        /// </summary>
        [DataMember(Name = "n")]
        public string Name { get; set; }

        /// <summary>
        /// Gets and sets the type of the file system.
        /// </summary>
        [DataMember(Name = "t")]
        public VirtualFileSystemType Type { get; set; }

        /// <summary>
        /// Gets and sets the logical file system type.
        /// </summary>
        [DataMember(Name = "lt")]
        public LogicalFileSystemType LogicalType { get; set; }

        /// <summary>
        /// Gets and sets the size of the file system.
        /// </summary>
        [DataMember(Name = "s")]
        public long Size { get; set; }

        /// <summary>
        /// Gets and sets the free space of the file system.
        /// </summary>
        [DataMember(Name = "u")]
        public long FreeSpace { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the file system is read only.
        /// </summary>
        [DataMember(Name = "r")]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the file system is compressed.
        /// </summary>
        [DataMember(Name = "c")]
        public bool IsCompressed { get; set; }

        /// <summary>
        /// Gets and sets the path of the file system.
        /// </summary>
        [DataMember(Name = "p")]
        public string Path { get; set; }

        /// <summary>
        /// Gets and sets the local path of the file system.
        /// </summary>
        [DataMember(Name = "lp")]
        public string LocalPath { get; set; }

        #endregion
    }
}
