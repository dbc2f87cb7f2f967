/*
 * Turns the explorer's current selection into file operations: opening files and folders,
 * creating, renaming, deleting, cutting, copying and pasting entries, and backing up or restoring
 * a storage. Each command built in the constructor pairs an operation with its Can check. The
 * command operations re-read ExplorerViewModel.SelectedNode and repeat that check. They stop with
 * a limitation notice when CommunityEditionVerifier.Verify returns true, and clear the file-system
 * error notification. They then do the work through the node's file system or the file service,
 * and patch the tree with InsertNode, RemoveNode, GetInsertNode or Refresh. Errors inside each
 * operation become notifications, and cancellation through a task monitor ends the monitored
 * operations silently.
 */
namespace FirstFloor.XamlSpy.Presentation.FileSystem
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using FirstFloor.ModernUI.Presentation;
    using FirstFloor.XamlSpy.Text;
    using FirstFloor.XamlSpy.IO;
    using FirstFloor.XamlSpy.ApplicationServices;
    using FirstFloor.XamlSpy.Presentation.Storage;
    using FirstFloor.XamlSpy.Presentation.Search;

    /// <summary>
    /// Exported through MEF. Its services arrive as property imports, which MEF sets only after the
    /// constructor has run, so the constructor just builds commands whose lambdas reach those
    /// services when invoked.
    /// </summary>
    [Export]
    public class FileSystemViewModel
    {
        public FileSystemViewModel()
        {
            // Each command's CanExecute is the matching Can method. The execute methods repeat
            // that check themselves, so a direct call on a changed selection returns without
            // acting. The two open commands differ only in the openWith flag.
            this.OpenFileCommand = new RelayCommand(p => OpenFileAsync(false), p => CanOpenFile());
            this.OpenFileWithCommand = new RelayCommand(p => OpenFileAsync(true), p => CanOpenFile());
            this.OpenFolderCommand = new RelayCommand(p => OpenFolder(), p => CanOpenFolder());
            this.AddFolderCommand = new RelayCommand(p => AddFolderAsync(p), p => CanAddFolder(p));
            this.AddFileCommand = new RelayCommand(p => AddFileAsync(p), p => CanAddFile(p));
            // Passes the LayoutGrid text as the file name, so this create runs through
            // AddFileAsync and its CanAddFile check.
            this.AddLayoutGridFileCommand = new RelayCommand(p => AddFileAsync(Resources.Text.LayoutGrid), p => CanAddLayoutGridFile(p));

            this.DeleteCommand = new RelayCommand(p => DeleteAsync(), p => CanDelete());
            this.CutCommand = new RelayCommand(p => CutAsync(), p => CanCut());
            this.CopyCommand = new RelayCommand(p => CopyAsync(), p => CanCopy());
            this.PasteCommand = new RelayCommand(p => PasteAsync(), p => CanPaste());

            this.BackupCommand = new RelayCommand(p => BackupAsync(), p => CanBackup());
            this.RestoreCommand = new RelayCommand(p => RestoreAsync(), p => CanRestore());
        }

        /// <summary>
        /// Source of SelectedNode, which each Can check and command operation reads afresh, so an
        /// operation acts on the selection current when it runs.
        /// </summary>
        [Import]
        private ExplorerViewModel ExplorerViewModel { get; set; }

        [Import]
        private IFileService FileService { get; set; }

        [Import]
        private IDialogService DialogService { get; set; }

        [Import]
        private NotificationViewModel NotificationViewModel { get; set; }

        /// <summary>
        /// Builds the tree node for each newly created entry in InsertNode.
        /// </summary>
        [Import]
        internal FileSystemNodeFactory FileSystemNodeFactory { get; private set; }

        public ICommand OpenFileCommand { get; private set; }

        public ICommand OpenFileWithCommand { get; private set; }

        public ICommand OpenFolderCommand { get; private set; }

        public ICommand AddFolderCommand { get; private set; }

        public ICommand AddFileCommand { get; private set; }

        public ICommand AddLayoutGridFileCommand { get; private set; }

        public ICommand DeleteCommand { get; private set; }

        public ICommand CutCommand { get; private set; }

        public ICommand CopyCommand { get; private set; }

        public ICommand PasteCommand { get; private set; }

        public ICommand BackupCommand { get; private set; }

        public ICommand RestoreCommand { get; private set; }

        /// <summary>
        /// Returns null unless the selection is a storage node; backup and restore work only on
        /// such nodes.
        /// </summary>
        private StorageFileSystemNode GetStorageNode()
        {
            return this.ExplorerViewModel.SelectedNode as StorageFileSystemNode;
        }

        /// <summary>
        /// Returns the selection as a file-system entry node, or null when it isn't one. Open and
        /// copy then fall back to ILocalFileNode, while the create, delete and paste checks treat
        /// null as disabled.
        /// </summary>
        private FileSystemEntryNode GetRealNode()
        {
            var node = this.ExplorerViewModel.SelectedNode;
            if (node is FileSystemEntryNode)
            {
                return (FileSystemEntryNode) node;
            }
            return null;
        }

        #region Open

        /// <summary>
        /// A real entry opens only when it is a file, and any local file node can open. Everything
        /// else, including no selection, is disabled.
        /// </summary>
        public bool CanOpenFile()
        {
            var realNode = GetRealNode();
            if (realNode != null)
            {
                return ((FileSystemEntryInfo) realNode.Entry).IsFile;
            }
            if (this.ExplorerViewModel.SelectedNode is ILocalFileNode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry nodes open through the awaited file-service call with their file system, and local
        /// file nodes open by path through the synchronous OpenFile. Errors inside the try become a
        /// FileOpenException notification.
        /// </summary>
        public async void OpenFileAsync(bool openWith)
        {
            if (!CanOpenFile())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.OpenFromEditorExpressLimitationMessage);
                return;
            }

            try
            {
                // Clears an earlier file-system error first, so only the outcome of this attempt
                // is shown.
                NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                var realNode = GetRealNode();
                if (realNode != null)
                {
                    var task = this.FileService.OpenFileAsync(realNode.FileSystem, realNode.Entry, openWith);
                    await task;
                }
                else
                {
                    ILocalFileNode node = this.ExplorerViewModel.SelectedNode as ILocalFileNode;
                    if (node != null)
                    {
                        this.FileService.OpenFile(node.LocalFilePath.Path, openWith);
                    }
                }
            }
            catch (Exception ex)
            {
                this.NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.FileOpenException,
                                                           ExceptionHelper.GetErrorMessage(ex));
            }
        }

        /// <summary>
        /// Entry nodes need a file system on local disk; local file nodes need a path outside temp
        /// storage.
        /// </summary>
        public bool CanOpenFolder()
        {
            var realNode = GetRealNode();
            if (realNode != null)
            {
                return realNode.FileSystem.IsOnLocalDisk();
            }
            var node = this.ExplorerViewModel.SelectedNode as ILocalFileNode;
            return node != null && !node.LocalFilePath.InTempStorage;
        }

        public void OpenFolder()
        {
            if (!CanOpenFolder())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.OpenFolderExpressLimitationMessage);
                return;
            }

            try
            {
                NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                string path = null;

                var realNode = GetRealNode();
                if (realNode != null)
                {
                    // For a file, the folder containing it is opened, so a local path ending in
                    // \docs\a.xaml becomes one ending in \docs.
                    path = realNode.FileSystem.GetLocalPath(realNode.Entry);
                    if (((FileSystemEntryInfo)realNode.Entry).IsFile)
                    {
                        path = Path.GetDirectoryName(path);
                    }
                }
                else
                {
                    var node = this.ExplorerViewModel.SelectedNode as ILocalFileNode;
                    if (node != null)
                    {
                        path = Path.GetDirectoryName(node.LocalFilePath.Path);
                    }
                }

                // A null path also fails Directory.Exists, so an unresolved or missing folder ends
                // in the IOException and then in the FolderOpenException notification. The message
                // shows the entry's own path for entry nodes and the local path otherwise.
                if (!Directory.Exists(path))
                {
                    throw new IOException(TextFormatter.Format(Resources.Strings.LocalDirectoryNotFound, realNode != null ? ((FileSystemEntryInfo)realNode.Entry).Path : path));
                }
                // Starting a process on a directory path hands it to the shell, which opens the
                // folder.
                Process.Start(path);
            }
            catch (Exception ex)
            {
                NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.FolderOpenException,
                                                      ExceptionHelper.GetErrorMessage(ex));
            }
        }

        #endregion

        #region Create

        /// <summary>
        /// Creation needs a string name as the parameter, a writable file system, a folder as the
        /// selected entry, and a node that is not a search result.
        /// </summary>
        public bool CanAddFolder(object parameter)
        {
            var realNode = GetRealNode();
            return realNode != null &&
                   parameter is string &&
                   !realNode.FileSystem.FileSystemInfo.IsReadOnly &&
                   !((FileSystemEntryInfo) realNode.Entry).IsFile &&
                   !(realNode is SearchFileSystemEntryNode);
        }

        /// <summary>
        /// Creates a folder under the selected folder's path, then inserts it in sorted position
        /// and sets it renaming.
        /// </summary>
        public async void AddFolderAsync(object parameter)
        {
            if (!CanAddFolder(parameter))
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.AddFolderExpressLimitationMessage);
                return;
            }

            var node = GetRealNode();
            try
            {
                NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                var children = await node.GetNodesAsync();

                string name = (string) parameter;
                // The name is checked before the folder is created.
                IOUtility.VerifyValidFileName(name);

                // FailIfExists makes an existing name an error that ends in the
                // FileCreateException notification.
                var task = node.FileSystem.CreateFolderAsync(Path.Combine(((FileSystemEntryInfo) node.Entry).Path, name), PathCollisionOption.FailIfExists);
                var entry = await task;

                InsertNode(node, entry);
            }
            catch (Exception ex)
            {
                NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.FileCreateException,
                                                      ExceptionHelper.GetErrorMessage(ex));
            }
        }

        public bool CanAddFile(object parameter)
        {
            return CanAddFolder(parameter) &&
                   parameter is string;
        }

        /// <summary>
        /// Enabled only for a writable storage node, with no check of the parameter.
        /// </summary>
        public bool CanAddLayoutGridFile(object parameter)
        {
            var node = GetRealNode();
            return node != null &&
                    node is StorageFileSystemNode &&
                    !node.FileSystem.FileSystemInfo.IsReadOnly;
        }

        /// <summary>
        /// Same flow as AddFolderAsync, but it writes a file instead of creating a folder.
        /// </summary>
        public async void AddFileAsync(object parameter)
        {
            if (!CanAddFile(parameter))
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.AddFileExpressLimitationMessage);
                return;
            }

            var node = GetRealNode();
            try
            {
                NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                var children = await node.GetNodesAsync();

                string name = (string) parameter;
                IOUtility.VerifyValidFileName(name);

                // Writing Stream.Null creates an empty, zero-byte file at the parent's path
                // combined with the name.
                var task = node.FileSystem.WriteFileAsync(Stream.Null, Path.Combine(((FileSystemEntryInfo)node.Entry).Path, name), PathCollisionOption.FailIfExists, null);
                var entry = await task;

                InsertNode(node, entry);
            }
            catch (Exception ex)
            {
                NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.FileCreateException,
                                                      ExceptionHelper.GetErrorMessage(ex));
            }
        }

        /// <summary>
        /// Wraps the created entry in a node that shares the parent's owner and file system and
        /// places it in sorted position. It then expands the parent, selects the child and sets
        /// IsRenaming on it.
        /// </summary>
        private void InsertNode(FileSystemEntryNode parentNode, FileSystemEntry entry)
        {
            var childNode = this.FileSystemNodeFactory.CreateNode(parentNode.Owner, parentNode.FileSystem, entry);

            var insertNode = GetInsertNode(parentNode, childNode);
            parentNode.InsertNodeAfter(childNode, insertNode);

            parentNode.IsExpanded = true;
            childNode.IsSelected = true;
            childNode.IsRenaming = true;
        }

        /// <summary>
        /// Finds the sibling after which entryNode belongs, reading the children as folders first,
        /// then files, each group by name ignoring case. entryNode is excluded so a renamed node
        /// already in the list doesn't match itself. Example: the children are folders A and C and
        /// files b.txt and d.txt. A new file c.txt passes A, C and b.txt, stops at d.txt, and goes
        /// after b.txt. A new folder B passes A, stops at C, and goes after A. Null comes back when
        /// no sibling qualifies or the parent has no nodes.
        /// </summary>
        private Node GetInsertNode(Node parentNode, FileSystemEntryNode entryNode)
        {
            var nodes = parentNode.GetNodes();
            if (nodes != null)
            {
                nodes = nodes.Where(p => (object)p != entryNode);
                // Files pass every folder and every earlier-named file. Folders stop at the first
                // file, so they stay ahead of all files.
                return ((((FileSystemEntryInfo) entryNode.Entry).IsFile)
                            ? nodes.OfType<FileSystemEntryNode>()
                                   .TakeWhile(item => !((FileSystemEntryInfo)item.Entry).IsFile ||
                                                      string.Compare(item.DisplayName, entryNode.DisplayName, StringComparison.OrdinalIgnoreCase) < 0)
                            : nodes.OfType<FileSystemEntryNode>()
                                   .TakeWhile(item => !((FileSystemEntryInfo)item.Entry).IsFile &&
                                                      string.Compare(item.DisplayName, entryNode.DisplayName, StringComparison.OrdinalIgnoreCase) < 0)).LastOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Renames the entry to the node's current DisplayName. GenerateUniqueName turns a name
        /// clash into a unique name rather than an error. On success the node takes the returned
        /// entry and moves to its new sorted place. On failure the parent's children are reloaded
        /// on the UI thread before the notification is added.
        /// </summary>
        internal async void RenameAsync(FileSystemEntryNode node)
        {
            try
            {
                NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                var name = node.DisplayName;
                IOUtility.VerifyValidFileName(name);

                var task = node.FileSystem.RenameFolderOrFileAsync(((FileSystemEntryInfo)node.Entry).Path, name, PathCollisionOption.GenerateUniqueName);
                var entry = await task;

                node.Update(entry, true);

                // A node without a parent is updated but not repositioned.
                if (node.Parent != null)
                {
                    var insertNode = GetInsertNode(node.Parent, node);
                    node.Parent.MoveNodeAfter(node, insertNode);

                    node.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                ThreadHelper.BeginUIInvoke(() => node.Parent?.Refresh(NodeCapabilities.Nodes), true);

                NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.FileRenameException,
                                                      ExceptionHelper.GetErrorMessage(ex));
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletion needs a writable file system and excludes storage nodes and search results;
        /// cutting uses the same rule.
        /// </summary>
        public bool CanDelete()
        {
            var realNode = GetRealNode();
            return realNode != null &&
                    !realNode.FileSystem.FileSystemInfo.IsReadOnly &&
                    !(realNode is StorageFileSystemNode) &&
                    !(realNode is SearchFileSystemEntryNode);
        }

        /// <summary>
        /// Asks for confirmation, deletes the single selected path through the file system, then
        /// removes its tree node.
        /// </summary>
        public async void DeleteAsync()
        {
            if (!CanDelete())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.RemoveExpressLimitationMessage);
                return;
            }

            var node = GetRealNode();
            try
            {
                NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                var msg = TextFormatter.Format(Resources.Strings.ConfirmRemoveFolderOrFile, node.DisplayName);
                // Any result but OK returns before anything is deleted.
                if (MessageBoxResult.OK != this.DialogService.ShowMessage(msg, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                {
                    return;
                }

                // The tree node is removed only after the delete completes, so a failed delete
                // leaves it in place.
                var task = node.FileSystem.DeleteFoldersAndFilesAsync(new[] { ((FileSystemEntryInfo)node.Entry).Path });
                await task;

                RemoveNode(node);
            }
            catch (Exception ex)
            {
                NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.FileRemoveException,
                                                      ExceptionHelper.GetErrorMessage(ex));
            }
        }

        /// <summary>
        /// Picks the next sibling, or else the first node from NodesBeforeSelf, before removing the
        /// node, so the selection moves to a neighbour. A node without a parent is left alone.
        /// </summary>
        private void RemoveNode(Node node)
        {
            if (node.Parent == null)
            {
                return;
            }

            var selectNode = node.NodesAfterSelf().FirstOrDefault() ?? node.NodesBeforeSelf().FirstOrDefault();
            node.Parent.RemoveNodes(node);

            if (selectNode != null)
            {
                selectNode.IsSelected = true;
            }
        }

        #endregion

        #region Copy/Cut/Paste

        public bool CanCut()
        {
            return CanDelete();
        }

        /// <summary>
        /// A cut is a copy with LocalFileOptions.CreateLocalCopy followed by a delete of the
        /// source. If the copy throws or is cancelled, the delete is skipped and the node stays.
        /// Cancellation is swallowed without a notification.
        /// </summary>
        public async void CutAsync()
        {
            if (!CanCut())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.CutExpressLimitationMessage);
                return;
            }

            using (var monitor = this.DialogService.CreateTaskMonitor(Resources.Strings.CopyCaption))
            {
                var node = GetRealNode();
                try
                {
                    NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                    await node.FileSystem.CopyAsync(node.Entry, node.DisplayName, LocalFileOptions.CreateLocalCopy, monitor);
                    await node.FileSystem.DeleteFoldersAndFilesAsync(new[] { ((FileSystemEntryInfo)node.Entry).Path });

                    RemoveNode(node);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.CopyException,
                                                          ExceptionHelper.GetErrorMessage(ex));
                }
            }
        }

        /// <summary>
        /// Enabled for any entry node regardless of read-only state, and for any local file node.
        /// </summary>
        public bool CanCopy()
        {
            return GetRealNode() != null ||
                   this.ExplorerViewModel.SelectedNode is ILocalFileNode;
        }

        /// <summary>
        /// Entry nodes are copied through their file system with LocalFileOptions.None under a
        /// progress monitor; local file nodes go to the clipboard directly.
        /// </summary>
        public async void CopyAsync()
        {
            if (!CanCopy())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.CopyExpressLimitationMessage);
                return;
            }

            using (var monitor = this.DialogService.CreateTaskMonitor(Resources.Strings.CopyCaption))
            {
                try
                {
                    NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                    var node = GetRealNode();
                    if (node != null)
                    {
                        var task = node.FileSystem.CopyAsync(node.Entry, node.DisplayName, LocalFileOptions.None, monitor);
                        await task;
                    }
                    else
                    {
                        ILocalFileNode localNode = this.ExplorerViewModel.SelectedNode as ILocalFileNode;
                        if (localNode != null)
                        {
                            // The local file goes onto the clipboard as a one-item file drop list,
                            // the format CanPaste looks for.
                            Clipboard.SetFileDropList(new StringCollection { localNode.LocalFilePath.Path });
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.CopyException,
                                                          ExceptionHelper.GetErrorMessage(ex));
                }
            }
        }

        /// <summary>
        /// Paste is offered only while the clipboard holds a file drop list and the target is a
        /// writable entry node that is not a search result.
        /// </summary>
        public bool CanPaste()
        {
            if (Clipboard.ContainsFileDropList())
            {
                var realNode = GetRealNode();
                return realNode != null &&
                        !realNode.FileSystem.FileSystemInfo.IsReadOnly &&
                        !(realNode is SearchFileSystemEntryNode);
            }
            return false;
        }

        public async void PasteAsync()
        {
            if (!CanPaste())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.PasteExpressLimitationMessage);
                return;
            }

            using (var monitor = this.DialogService.CreateTaskMonitor(Resources.Strings.PasteCaption))
            {
                var node = GetRealNode();
                // Pasting onto a file targets its parent, so node is the folder that receives the
                // items and is refreshed afterwards.
                if (((FileSystemEntryInfo)node.Entry).IsFile)
                {
                    node = (FileSystemEntryNode) node.Parent;
                }

                try
                {
                    NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                    var task = node.FileSystem.PasteAsync(node.Entry, monitor);
                    await task;

                    // Reloads the target's children so the pasted entries appear.
                    node.Refresh(NodeCapabilities.Nodes);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.PasteException,
                                                          ExceptionHelper.GetErrorMessage(ex));
                }
            }
        }
        #endregion

        #region Backup/Restore

        /// <summary>
        /// Backup only reads the storage, so unlike restore it is allowed on read-only file
        /// systems.
        /// </summary>
        public bool CanBackup()
        {
            return GetStorageNode() != null;
        }

        /// <summary>
        /// Archives the selected storage into the app-data backup folder, under a name formatted
        /// from the client name, the storage's display name and the current time.
        /// </summary>
        public async void BackupAsync()
        {
            if (!CanBackup())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.BackupExpressLimitationMessage);
                return;
            }

            var node = GetStorageNode();
            var appDataPath = IOUtility.GetAppDataFolder(Resources.Strings.BackupDirectory);
            var fileName = TextFormatter.Format(Resources.Strings.BackupFileName, node.Client.Name, node.DisplayName, DateTime.Now);
            var archivePath = Path.Combine(appDataPath, fileName);

            // success is set only after the archive completes. The offer to open the folder comes
            // after the monitor is disposed, and is skipped after a cancel or failure.
            var success = false;
            using (var monitor = this.DialogService.CreateTaskMonitor(Resources.Strings.BackupCaption))
            {
                try
                {
                    NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                    await node.FileSystem.CreateArchiveAsync(archivePath, node.DisplayName, monitor);
                    success = true;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.BackupException,
                                                          ExceptionHelper.GetErrorMessage(ex));
                }
            }

            if (success)
            {
                var msg = TextFormatter.Format(Resources.Strings.ConfirmOpenArchiveFileLocation, fileName);
                if (MessageBoxResult.Yes == this.DialogService.ShowMessage(msg, MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    Process.Start(appDataPath);
                }
            }
        }

        /// <summary>
        /// Restore writes into the storage, so it also needs a writable file system.
        /// </summary>
        public bool CanRestore()
        {
            var node = GetStorageNode();
            return node != null &&
                   !node.FileSystem.FileSystemInfo.IsReadOnly;
        }

        /// <summary>
        /// Confirms, lets the user pick a zip archive from the backup folder, restores it into the
        /// selected storage, then refreshes the tree.
        /// </summary>
        public async void RestoreAsync()
        {
            if (!CanRestore())
            {
                return;
            }

            if (CommunityEditionVerifier.Verify())
            {
                NotificationViewModel.ShowExpressEditionLimitation(Strings.RestoreExpressLimitationMessage);
                return;
            }

            // The user confirms before picking a file; any answer but Yes ends the command without
            // showing the file dialog.
            if (this.DialogService.ShowMessage(Resources.Strings.ConfirmRestore, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            var dialog = new OpenFileDialog
                {
                    InitialDirectory = IOUtility.GetAppDataFolder(Resources.Strings.BackupDirectory),
                    Filter = Resources.Strings.ZipFileFilter,
                    Multiselect = false,
                    Title = Resources.Strings.RestoreFileDialogTitle
                };
            // ShowDialog returns a nullable bool, and null is treated like a cancelled dialog.
            if (dialog.ShowDialog() ?? false)
            {
                // The storage node is read again here, after the modal dialogs have closed.
                var node = GetStorageNode();

                var complete = false;
                using (var monitor = this.DialogService.CreateTaskMonitor(Resources.Strings.RestoreCaption))
                {
                    try
                    {
                        NotificationViewModel.ClearNotification(NotificationIds.FileSystemError);

                        await node.FileSystem.RestoreArchiveAsync(dialog.FileName, monitor);
                        complete = true;
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        NotificationViewModel.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Error, Resources.Strings.RestoreException,
                                                              ExceptionHelper.GetErrorMessage(ex));
                    }
                }

                // Runs whether the restore completed, was cancelled or failed, so the tree is
                // reloaded in every case; only a completed restore gets the confirmation message.
                node.Refresh(NodeCapabilities.Nodes);

                if (complete)
                {
                    this.DialogService.ShowMessage(Resources.Strings.RestoreCompleted, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        #endregion
    }
}
