/*
 * Chooses which node type to create for a file system entry, based on the entry's content type.
 * After imports are filled, OnImportsSatisfied maps each content type listed in a factory's
 * "ContentTypes" metadata to that factory. CreateNode looks up the entry's content type in this
 * map and falls back to a plain FileSystemEntryNode.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Presentation.FileSystem;

namespace FirstFloor.XamlSpy.Presentation.FileSystem
{
    [Export]
    public class FileSystemNodeFactory : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Null until OnImportsSatisfied has run, so CreateNode depends on the imports being
        /// composed first.
        /// </summary>
        Dictionary<string, Lazy<IFileNodeFactory>> _contentTypeToFileNodeFactory;

        [ImportMany]
        Lazy<IFileNodeFactory, IDictionary<string, object>>[] FileNodeFactories { get; set; }

        public FileSystemEntryNode CreateNode(IHierarchicalViewModel owner, IVirtualFileSystem fileSystem, FileSystemEntry entry)
        {
            Lazy<IFileNodeFactory> factory;
            // A null content type skips the lookup, because Dictionary throws on a null key.
            if (entry.ContentType != null && _contentTypeToFileNodeFactory.TryGetValue(entry.ContentType, out factory))
            {
                // Reading Value creates the factory instance the first time it is used.
                return factory.Value.CreateNode(owner, fileSystem, entry);
            }
            return new FileSystemEntryNode(owner, fileSystem, entry);
        }

        public void OnImportsSatisfied()
        {
            this._contentTypeToFileNodeFactory = new Dictionary<string, Lazy<IFileNodeFactory>>();
            foreach (var i in this.FileNodeFactories)
            {
                // Create dictionary of supported content types
                foreach (var ct in i.Metadata.Where(n => n.Key == "ContentTypes").SelectMany(n => (IEnumerable<string>)n.Value))
                {
                    // The indexer overwrites on duplicates, so when two factories claim one
                    // content type the later one in the array wins, without an exception.
                    _contentTypeToFileNodeFactory[ct] = i;
                }
            }
        }
    }
}
