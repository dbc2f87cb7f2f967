namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Texts of the view models (a class, so no namespace of this name may be declared).
    /// </summary>
    internal static class Resources
    {
        public const string Automation = "Automation";
        public const string AvailableFreeSpace = "Available free space";
        public const string CouldNotNavigateToSourceMessage = "Could not navigate to the source. {0}";
        public const string CouldNotRetrieveObjectXamlMessage = "Could not retrieve the XAML of the object. {0}";
        public const string CouldNotSaveSettings = "Could not save the settings.";
        public const string CouldNotSynchronizeSelectedElementMessage = "Could not synchronize the selected element. {0}";
        public const string DescribesTheAmountOfFreeSpaceAvailable = "The amount of free space available.";
        public const string DescribesTheFileSystemEntrySize = "The size of the file system.";
        public const string DescribesTheFileSystemEntryType = "The type of the file system.";
        public const string DescribesThePercentageOfFreeSpaceAvailable = "The percentage of free space available.";
        public const string PercentFreeSpace = "Free space";
        public const string RetrievingObjectXamlFailedMessage = "Viewing the XAML of an object is not available in this edition.";
        public const string Size = "Size";
        public const string StorageWithColon = "storage";
        public const string Total = "Total";
        public const string Type = "Type";
        public const string XamlRetrievedMessage = "{0}.xaml";

        /// <summary>
        /// Texts of the file commands.
        /// </summary>
        internal static class Strings
        {
            public const string BackupCaption = "Backing up";
            public const string BackupDirectory = "Backups";
            public const string BackupException = "Could not back up the storage. {0}";
            public const string BackupFileName = "{0} {1} {2:yyyy-MM-dd HH-mm-ss}.zip";
            public const string ConfirmOpenArchiveFileLocation = "The storage is backed up to {0}. Do you want to open its folder?";
            public const string ConfirmRemoveFolderOrFile = "Are you sure you want to delete '{0}'?";
            public const string ConfirmRestore = "Restoring a backup replaces the files of the storage. Do you want to continue?";
            public const string CopyCaption = "Copying";
            public const string CopyException = "Could not copy. {0}";
            public const string FileCreateException = "Could not create the item. {0}";
            public const string FileOpenException = "Could not open the file. {0}";
            public const string FileRemoveException = "Could not delete the item. {0}";
            public const string FileRenameException = "Could not rename the item. {0}";
            public const string FolderOpenException = "Could not open the folder. {0}";
            public const string LocalDirectoryNotFound = "The folder of {0} is not on this computer.";
            public const string PasteCaption = "Pasting";
            public const string PasteException = "Could not paste. {0}";
            public const string RestoreCaption = "Restoring";
            public const string RestoreCompleted = "The backup is restored.";
            public const string RestoreException = "Could not restore the backup. {0}";
            public const string RestoreFileDialogTitle = "Restore backup";
            public const string ZipFileFilter = "Backups (*.zip)|*.zip";
        }

        /// <summary>
        /// Names of files the commands create: the layout grid that a Windows Store app's agent
        /// shows over the app is read from its storage's root.
        /// </summary>
        internal static class Text
        {
            public const string LayoutGrid = "spy.grid";
        }

        /// <summary>
        /// Texts of the apps and their nodes.
        /// </summary>
        internal static class Res
        {
            public const string AppNode_Architecture_Description = "The processor architecture the app is built for.";
            public const string AppNode_Architecture_Name = "Architecture";
            public const string AppNode_Description_Description = "The description of the app.";
            public const string AppNode_Description_Name = "Description";
            public const string AppNode_Path_Description = "The location of the app on this computer.";
            public const string AppNode_Path_Name = "Path";
            public const string AppNode_PlatformVersion_Description = "The version of the platform the app targets.";
            public const string AppNode_PlatformVersion_Name = "Platform version";
            public const string AppNode_Platform_Description = "The platform the app runs on.";
            public const string AppNode_Platform_Name = "Platform";
            public const string AppNode_Type_Description = "The type of the app.";
            public const string AppNode_Type_Name = "Type";
            public const string AppStorage_Installed = "Installed";
            public const string AppStorage_Label = "storage";
            public const string AppStorage_LocalState = "Local state";
            public const string AppStorage_Temp = "Temp";
            public const string FileSystem_Label = "files";
            public const string Message_ActivateAppFailed = "Could not start the app. {0}";
            public const string RefreshCommand_Label = "Refresh";
        }
    }
}
