/*
 * Maps storage entries onto a generic tree. Each entry's key is its storage id, followed by '?'
 * and its path for anything below the storage itself. GetObject and OpenRead use ParseKey to split
 * that key back apart. A storage entry acts as a node whose children are listed from the empty
 * path. Subclasses supply the storages by overriding GetStorage, and the base version throws for
 * every id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FirstFloor.XamlSpy.Extensions;
using FirstFloor.XamlSpy.IO;

namespace FirstFloor.XamlSpy.Services.Tree {
	// the storage tree's entry, not the P2P transfer class FirstFloor.XamlSpy.FileSystemEntry
	using FileSystemEntry = FirstFloor.XamlSpy.IO.FileSystemEntry;

	abstract class StorageTreeServiceBase : TreeService<FileSystemEntry> {
		const char KeySeparator = '?';

		public override IEnumerable<FileSystemEntry> GetChildren(FileSystemEntry o) {
			var storage = GetStorage(o.StorageId);
			var path = o.Path;
			if (o.IsStorage())
				path = "";
			return storage.GetEntries(path);
		}

		/// <summary>
		/// Entries at the top of a storage are the roots of the tree and have no parent.
		/// </summary>
		public override FileSystemEntry GetParent(FileSystemEntry o) {
			if (o.IsStorage())
				return null;
			var path = System.IO.Path.GetDirectoryName(o.Path);
			return string.IsNullOrEmpty(path) ? null : GetStorage(o.StorageId).GetEntry(path);
		}

		public override string GetKey(FileSystemEntry o) {
			var key = o.StorageId;
			// Example: storage "s1" with path "a/b.txt" gives "s1?a/b.txt", while the storage
			// itself gives just "s1".
			if (!o.IsStorage())
				key += KeySeparator + o.Path;
			return key;
		}

		public override FileSystemEntry GetObject(string key) {
			string storageId, path;
			ParseKey(key, out storageId, out path);
			var storage = GetStorage(storageId);
			// A null path means the key named a storage, so Refresh is called on it and the
			// storage itself is returned.
			if (path != null)
				return storage.GetEntry(path);
			storage.Refresh();
			return storage;
		}

		public override string GetDisplayName(FileSystemEntry o) {
			return o.Name;
		}

		public override _TreeObject Serialize(FileSystemEntry o) {
			var type = o.GetTypeDefinition();
			return new _TreeObject {
				Id = new _ObjectIdentifier { Scheme = Name, Key = GetKey(o) },
				TypeId = type.Id,
				DisplayName = GetDisplayName(o),
				Name = GetName(o),
				IsLeaf = o.IsFile(),
			};
		}

		public Stream OpenRead(string key) {
			string storageId, path;
			ParseKey(key, out storageId, out path);
			return GetStorage(storageId).OpenRead(path);
		}

		void ParseKey(string key, out string storageId, out string path) {
			var ss = key.Split(KeySeparator);
			storageId = ss[0];
			path = null;
			// Path is set only when the split gives exactly two parts. A key with no '?' or with
			// more than one leaves path null, and GetObject then returns the storage.
			if (ss.Length == 2)
				path = ss[1];
		}

		protected virtual FileStorage GetStorage(string storageId) {
			throw new ArgumentException(TextFormatter.Format("Could not find object {0}", storageId));
		}
	}
}
