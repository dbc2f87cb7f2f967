/*
 * Tree node for a storage entry: files get a shell icon and their file type, and folders get the
 * owner's Folder icon. For files, the file type is also added to the member list as a local
 * LocalCommand value. The node's default command is the owning ExplorerViewModel's
 * OpenFileCommand.
 */
using FirstFloor.XamlSpy.Win32;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Presentation
{
    public class StorageObjectNode
        : RemoteTreeObjectNode
    {
        /// <summary>
        /// Shared by all instances; it describes the extra member that LoadMembersAsync adds.
        /// </summary>
        private static readonly MemberDefinition LocalCommandDefinition =
            MemberDefinition.Create("LocalCommand", null, Strings.Category_ObjectVisual, Strings.Description_LocalCommand, true, null);

        private string commandName;
        private readonly ImageSource icon;

        public StorageObjectNode(ITreeViewModel owner, StorageObject o)
            : base(owner, o)
        {
            if (o.IsLeaf)
            {
                // The container is disposed once the file type and icon source have been read from
                // it.
                using (var iconContainer = ShellApi.GetSmallIconForPath(o.DisplayName))
                {
                    this.commandName = iconContainer.FileType;
                    this.icon = iconContainer.GetSmallIconSource();
                }
            }
            else
            {
                this.icon = owner.GetIcon("Folder");
            }
        }

        public override ICommand DefaultCommand
        {
            // The owner must be an ExplorerViewModel, or this cast throws.
            get { return ((ExplorerViewModel)this.Owner).OpenFileCommand; }
        }

        public ImageSource Icon
        {
            get { return this.icon; }
        }

        protected async override Task<MemberDictionary> LoadMembersAsync()
        {
            var members = (RemoteObjectMemberDictionary)(await base.LoadMembersAsync());
            // Folders never set commandName, so only files with a file type get the extra entry.
            if (this.commandName != null)
            {
                members.AddLocalValue(LocalCommandDefinition, this.commandName);
            }
            return members;
        }
    }
}
