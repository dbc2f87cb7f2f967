/*
 * Presents the connected app's storage file systems in the explorer tree. StorageNode asks the
 * client for one storage proxy per file system and wraps each in a StorageFileSystemNode, which is
 * a folder at the empty path named after its file system. That node builds its property list from
 * the proxy's FileSystemInfo, showing only the values that are available.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.Apps;
using FirstFloor.XamlSpy.Presentation.FileSystem;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Proxy;

namespace FirstFloor.XamlSpy.Presentation.Storage {
	public class StorageFileSystemNode : FileSystemEntryNode {
		/// <summary>
		/// These definitions are shared by every file system node; the label and description come
		/// from the resource strings.
		/// </summary>
		static readonly PropertyDefinition TypeProperty = PropertyDefinition.Create(Resources.Type,
			null, Resources.Type, null, Resources.DescribesTheFileSystemEntryType, null, true, false, true, null, null, null, null);
		static readonly PropertyDefinition SizeProperty = PropertyDefinition.Create(Resources.Size,
			null, Resources.Size, null, Resources.DescribesTheFileSystemEntrySize, null, true, false, true, null, null, null, null);
		static readonly PropertyDefinition AvailableFreeSpaceProperty = PropertyDefinition.Create(Resources.AvailableFreeSpace,
			null, Resources.Size, null, Resources.DescribesTheAmountOfFreeSpaceAvailable, null, true, false, true, null, null, null, null);
		static readonly PropertyDefinition PercentFreeSpaceProperty = PropertyDefinition.Create(Resources.PercentFreeSpace,
			null, Resources.Size, null, Resources.DescribesThePercentageOfFreeSpaceAvailable, null, true, false, true, null, null, null, null);

    StorageServiceProxy storage;

		/// <summary>
		/// The root folder of one of the app's storage file systems, named after it.
		/// </summary>
		public StorageFileSystemNode(IHierarchicalViewModel owner, StorageServiceProxy storage)
			: base(owner, storage, new FileSystemEntry { Path = string.Empty, IsFile = false }) {
			this.storage = storage;
			DisplayName = storage.FileSystemInfo.Name;
		}

		public Client Client { get { return this.storage.Client; } }

		/// <summary>
		/// The name and type always appear; space, path and local path are added only when present.
		/// </summary>
		protected override PropertyCollection LoadProperties() {
			var collection = new PropertyCollection(null);
			collection.AddProperty(PropertyCollection.NameProperty, DisplayName);
			collection.AddProperty(TypeProperty, DisplayNames.GetFileSystemTypeDisplayName(this.storage.FileSystemInfo));

			var info = this.storage.FileSystemInfo;
			// A free space equal to Int64.MaxValue is not shown.
			if (info.FreeSpace != Int64.MaxValue)
				collection.AddProperty(AvailableFreeSpaceProperty, Text.TextFormatter.FormatKBytes(info.FreeSpace, true));
			// Size and percentage appear only when the size is not Int64.MaxValue.
			if (info.Size != Int64.MaxValue) {
				collection.AddProperty(SizeProperty, Text.TextFormatter.FormatKBytes(info.Size, true));

				// Free space over size, times 100: 250 free of 1000 gives 25, then formatted with
				// one decimal place.
				double percentage = ((double)info.FreeSpace / info.Size) * 100;
				collection.AddProperty(PercentFreeSpaceProperty, Text.TextFormatter.FormatPercentage(percentage, 1));
			}

			// A null path is left out rather than shown empty.
			if (this.storage.FileSystemInfo.Path != null)
				collection.AddProperty(FileSystemEntryNode.PathProperty, this.storage.FileSystemInfo.Path);
			// The local path is listed only when the proxy reports the storage as on local disk.
			if (this.storage.IsOnLocalDisk())
				collection.AddProperty(FileSystemEntryNode.LocalPathProperty, this.storage.FileSystemInfo.LocalPath);

			return collection;
		}
	}

  public class StorageNode : ConnectedAppViewNode {

		public StorageNode(IHierarchicalViewModel owner, Client client)
			: base(owner, client) {
			DisplayName = Resources.StorageWithColon;
			Icon = owner.GetIcon("storage");
			IconExpanded = owner.GetIcon("storage-open");
		}

		/// <summary>
		/// One child node per proxy, in the order the client returns them.
		/// </summary>
		protected async override Task<Node[]> LoadNodesAsync() {
			StorageServiceProxy[] proxies = await this.Client.GetStorageServiceProxiesAsync();

      return proxies.Select(proxy => new StorageFileSystemNode(Owner, proxy)).ToArray();
		}
	}
}
