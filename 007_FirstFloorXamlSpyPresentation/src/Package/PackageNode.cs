/*
 * Shows a connected app's package as a tree node. Its children are the package's root folders and
 * files, built by the explorer's file system node factory, and its properties show name, source,
 * type and size. Each load first gets the package service proxy from the client asynchronously, so
 * children, properties and the assembly hand-off all use that one service. The owner must be an
 * ExplorerViewModel, because child creation casts to it.
 */
namespace FirstFloor.XamlSpy.Presentation.Package
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;

    using FirstFloor.XamlSpy.ComponentModel;
    using FirstFloor.XamlSpy.Presentation.Apps;
    using FirstFloor.XamlSpy.Presentation.FileSystem;
    using FirstFloor.XamlSpy.Reflection;
    using FirstFloor.XamlSpy.Services.Client;
    using FirstFloor.XamlSpy.Services.Proxy;
    using FirstFloor.XamlSpy.Text;

    public class PackageNode : ConnectedAppViewNode, IDecompilable
    {
        public PackageNode(IHierarchicalViewModel owner, Client client)
            : base(owner, client)
        {
            this.DisplayName = "package";
            this.Icon = owner.GetIcon("package");
        }

        /// <summary>
        /// Static definitions grouped under "Package" and shared by every instance when it fills
        /// its property list.
        /// </summary>
        private static readonly PropertyDefinition SourceDefinition = PropertyDefinition.Create("Source", null, "Package", null, "The source location of the package file.");

        private static readonly PropertyDefinition TypeDefinition = PropertyDefinition.Create("Type", null, "Package", null, "The type of the package file.");

        private static readonly PropertyDefinition SizeDefinition = PropertyDefinition.Create("Size", null, "Package", null, "The size of the package file.");

        protected override async Task<Node[]> LoadNodesAsync()
        {
            var service = await this.Client.GetPackageServiceProxyAsync();
            // The cast throws an InvalidCastException if the owner is not an ExplorerViewModel.
            var fileSystemNodeFactory = ((ExplorerViewModel)this.Owner).FileSystem.NodeFactory;
            // An empty path asks the service for the package root, and each returned entry becomes
            // one child node bound to the same service proxy.
            return (await service.GetFoldersAndFilesAsync(string.Empty))
                .Select(x => fileSystemNodeFactory.CreateFileSystemEntryNode(service, x))
                .ToArray();
        }

        protected override async Task<PropertyCollection> LoadPropertiesAsync()
        {
            var service = await this.Client.GetPackageServiceProxyAsync();
            var collection = new PropertyCollection();
            collection.AddProperty(PropertyCollection.NameProperty, this.DisplayName);
            collection.AddProperty(SourceDefinition, service.PackageInfo.Source);
            collection.AddProperty(TypeDefinition, DisplayNames.GetFileSystemTypeDisplayName(service.FileSystemInfo));
            // A size of zero or less is treated as unknown and the Size row is left out, so the
            // list then has three rows instead of four.
            var size = service.FileSystemInfo.Size;
            if (size > 0)
            {
                collection.AddProperty(SizeDefinition, TextFormatter.FormatKBytes(size, false));
            }

            return collection;
        }

        /// <summary>
        /// Returns true for any argument, so this node always offers the assembly hand-off.
        /// </summary>
        public bool CanDecompile(IDecompiler decompiler)
        {
            return true;
        }

        public async Task DecompileAsync(IDecompiler decompiler)
        {
            // Fetches the package's assemblies with the flag set to false and passes them all to
            // the given object in one OpenAssemblies call.
            var service = await this.Client.GetPackageServiceProxyAsync();
            var assemblies = await service.GetAssembliesAsync(false);
            decompiler.OpenAssemblies(assemblies);
        }
    }
}
