/*
 * Wraps one entry of a virtual file system as a tree node. The node has a display name, icons,
 * lazily loaded children and a property sheet. The constructor stores the file system and passes
 * the entry to Update, which sets the name and icons and can recompute the node's capabilities.
 * LoadNodesAsync lists a folder's children and builds each one through the factory of the owning
 * ExplorerViewModel. LoadProperties reads the current entry's fields. DefaultCommand and the
 * rename handling cast Owner directly to ExplorerViewModel, so the node is meant to sit under one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.Text;

namespace FirstFloor.XamlSpy.Presentation.FileSystem
{
    /// <summary>
    /// Represents a node in a file system view.
    /// </summary>
    public class FileSystemEntryNode
        : IconNode
    {
        /// <summary>
        /// The file system is fixed at construction, while the entry is replaced each time Update
        /// runs.
        /// </summary>
        readonly IVirtualFileSystem fileSystem;
        FileSystemEntry entry;

        #region Properties

        /// <summary>
        /// Identifies the Type property.
        /// </summary>
        new public static readonly PropertyDefinition TypeProperty = PropertyDefinition.Create(
            name: "Type",
            description: "Type of the item");

        /// <summary>
        /// Identifies the Local Path property.
        /// </summary>
        public static readonly PropertyDefinition LocalPathProperty = PropertyDefinition.Create(
            name: "Local Path",
            description: "Path to the resource belonging to the local disk");

        /// <summary>
        /// Identifies the Path property.
        /// </summary>
        public static readonly PropertyDefinition PathProperty = PropertyDefinition.Create(
            name: "Path",
            description: "Path of the item");

        /// <summary>
        /// Identifies the Modified property.
        /// </summary>
        static readonly PropertyDefinition ModifiedProperty = PropertyDefinition.Create(
            name: "Modified",
            description: "Point in time when the file was last modified");

        /// <summary>
        /// Identifies the Created property.
        /// </summary>
        static readonly PropertyDefinition CreatedProperty = PropertyDefinition.Create(
            name: "Created",
            description: "Point in time when the file was created");

        /// <summary>
        /// Identifies the Accessed property.
        /// </summary>
        static readonly PropertyDefinition AccessedProperty = PropertyDefinition.Create(
            name: "Accessed",
            description: "Point in time when the file was last accessed");

        /// <summary>
        /// Identifies the Size property.
        /// </summary>
        static readonly PropertyDefinition SizeProperty = PropertyDefinition.Create(
            name: "Size",
            description: "Size of the file");

        /// <summary>
        /// Identifies the Compressed size property.
        /// </summary>
        static readonly PropertyDefinition CompressedSizeProperty = PropertyDefinition.Create(
            name: "Compressed size",
            description: "Size of the file when compressed",
            category: Categories.Miscellaneous);

        #endregion

        /// <summary>
        /// Only files get the Properties capability here; folders keep whatever capabilities the
        /// base constructor gave them.
        /// </summary>
        public FileSystemEntryNode(IHierarchicalViewModel owner, IVirtualFileSystem fileSystem, FileSystemEntry entry)
            : base(owner)
        {
            this.fileSystem = fileSystem;

            if (entry.IsFile)
            {
                this.Capabilities = NodeCapabilities.Properties;
            }

            // Must run after fileSystem is assigned, because Update reads
            // fileSystem.FileSystemInfo to pick icons for folders.
            Update(entry);
        }

        public override System.Windows.Input.ICommand DefaultCommand
        {
            // A hard cast, so an owner that is not an ExplorerViewModel throws
            // InvalidCastException here.
            get { return ((ExplorerViewModel)Owner).FileSystem.OpenFileCommand; }
        }

        public IVirtualFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        public FileSystemEntry Entry
        {
            get { return entry; }
        }

        protected FileSystemNodeFactory FileSystemNodeFactory
        {
            get
            {
                // Unlike the other Owner accesses this is a soft cast, returning null when the
                // owner is not an ExplorerViewModel.
                var o = Owner as ExplorerViewModel;
                if (o != null) return o.FileSystem.FileSystemNodeFactory;
                return null;
            }
        }

        public override bool CanRename()
        {
            // Renaming needs a writable file system and an entry whose path is neither null nor
            // empty.
            return !fileSystem.FileSystemInfo.IsReadOnly && !string.IsNullOrEmpty(entry.Path);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // A change of selection while in rename mode ends rename mode and starts the rename;
            // the returned Task is not awaited, so the base notification fires before the rename
            // completes.
            if (propertyName == "IsSelected" && this.IsRenaming)
            {
                this.IsRenaming = false;
                ((ExplorerViewModel)Owner).FileSystem.RenameAsync(this);
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Derives the icon from the entry's path; subclasses can override it to supply their own
        /// icon.
        /// </summary>
        protected virtual ImageSource GetFileIcon()
        {
            return FileMetadata.GetIconForFilePath(entry.Path);
        }

        /// <summary>
        /// Replaces the entry and refreshes the name and icons. When refresh is true, it also
        /// recomputes the capabilities from what the node can now provide.
        /// </summary>
        internal void Update(FileSystemEntry value, bool refresh = false)
        {
            this.entry = value;

            this.DisplayName = value.GetFileName();

            // Files only set Icon. Folders set both Icon and IconExpanded, choosing the compressed
            // variants when the whole file system is compressed.
            if (value.IsFile)
            {
                this.Icon = GetFileIcon();
            }
            else if (fileSystem.FileSystemInfo.IsCompressed)
            {
                this.Icon = Owner.GetIcon("compressed_folder");
                this.IconExpanded = Owner.GetIcon("compressed_folder_open");
            }
            else
            {
                this.Icon = Owner.GetIcon("folder");
                this.IconExpanded = Owner.GetIcon("folder_open");
            }

            if (refresh)
            {
                // Starts from None and adds one flag for each of GetProperties and GetNodes that
                // returns non-null; for example, both non-null gives Properties | Nodes.
                NodeCapabilities capabilities = NodeCapabilities.None;
                if (GetProperties() != null) capabilities |= NodeCapabilities.Properties;
                if (GetNodes() != null) capabilities |= NodeCapabilities.Nodes;

                this.Refresh(capabilities);
            }
        }

        protected override async Task<Node[]> LoadNodesAsync()
        {
            // Files have no children, so asking a file for them throws.
            if (entry.IsFile) throw new NotSupportedException();

            // The factory is read from the owner before the await, so every child of this call is
            // built with the same factory.
            var nodeFactory = this.FileSystemNodeFactory;
            var items =
                await
                    fileSystem.GetFoldersAndFilesAsync(entry.Path)
                    ;

            // Each child goes through the factory, so entries with a registered content type
            // become specialized node types and the rest become plain FileSystemEntryNode.
            var nodes =
                items.Select(n => nodeFactory.CreateNode(Owner, fileSystem, n))
                .ToArray();
            return nodes;
        }

        /// <summary>
        /// Gets the properties that belong to this node.
        /// </summary>
        protected override PropertyCollection LoadProperties()
        {
            // Name and Path are always present; every later property depends on the entry kind or
            // on data the entry actually carries.
            var propertyCollection = new PropertyCollection();
            propertyCollection.AddProperty(PropertyCollection.NameProperty, this.DisplayName);
            propertyCollection.AddProperty(PathProperty, entry.Path);

            if (entry.IsFile)
            {
                // File sizes are formatted as kilobytes by TextFormatter.
                propertyCollection.AddProperty(TypeProperty, FileMetadata.GetTypeDescriptionForFilePath(entry.Path));
                propertyCollection.AddProperty(SizeProperty, TextFormatter.FormatKBytes(entry.Size, true));

                // Compressed size appears only when the entry reports one.
                if (entry.CompressedSize.HasValue)
                {
                    propertyCollection.AddProperty(CompressedSizeProperty, TextFormatter.FormatKBytes(entry.CompressedSize.Value, true));
                }
            }
            else if (fileSystem.FileSystemInfo.IsCompressed)
            {
                propertyCollection.AddProperty(TypeProperty, "Folder");
            }
            else
            {
                propertyCollection.AddProperty(TypeProperty, "File folder");
            }

            // Each timestamp is nullable, and a missing one is left out rather than shown empty.
            if (entry.LastWriteTime != null)
            {
                propertyCollection.AddProperty(ModifiedProperty, TextFormatter.FormatDateTime(entry.LastWriteTime.Value));
            }
            if (entry.CreationTime != null)
            {
                propertyCollection.AddProperty(CreatedProperty, TextFormatter.FormatDateTime(entry.CreationTime.Value));
            }
            if (entry.LastAccessTime != null)
            {
                propertyCollection.AddProperty(AccessedProperty, TextFormatter.FormatDateTime(entry.LastAccessTime.Value));
            }

            // The local path is added only when the file system reports that it lives on the local
            // disk.
            if (fileSystem.IsOnLocalDisk())
            {
                var localPath = fileSystem.GetLocalPath(entry);
                propertyCollection.AddProperty(LocalPathProperty, localPath);
            }

            return propertyCollection;
        }
    }
}
