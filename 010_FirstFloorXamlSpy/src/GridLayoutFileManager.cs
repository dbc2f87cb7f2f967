/*
 * Keeps the text file "spy.grid" in a storage folder in step with the grid visual cue. The
 * constructor subscribes to the storage service's file events and tries one initial load. Events
 * for other files or store types are ignored. Creating the file writes the current GridSource into
 * it and modifying it reloads from it, and both enable the grid; deleting it restores the default
 * source and disables the grid.
 */
namespace FirstFloor.XamlSpy {
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Windows.Storage;
    using FirstFloor.XamlSpy.Services;

    internal class GridLayoutFileManager {
        private StorageService service;

        public GridLayoutFileManager(StorageService service) {
            this.service = service;
            service.FileCreated += this.OnStorageFileCreated;
            service.FileDeleted += this.OnStorageFileDeleted;
            service.FileModified += this.OnStorageFileModified;

            // Any exception from the initial load is caught, so construction completes and the
            // subscriptions above stay in place.
            var gridLayoutStoreType = GetLayoutGridStoreType();
            try {
                this.LoadGridLayoutFromFile(gridLayoutStoreType);
            }
            catch (Exception) {
            }
        }

        private static int GetLayoutGridStoreType() {
            return 0;
        }

        /// <summary>
        /// Matches only when the event's path equals "spy.grid" in the folder of the event's own
        /// store type, and that store type is the one GetLayoutGridStoreType returns.
        /// </summary>
        private bool IsLayoutGridFile(FileEventArgs e) {
            var folder = service.GetFolder(e.StoreType);
            var file = Path.Combine(folder.Path, "spy.grid");
            return e.Path == file && e.StoreType == GetLayoutGridStoreType();
        }
        private void OnStorageFileCreated(object sender, FileEventArgs e) {
            if (IsLayoutGridFile(e)) {
                // On creation the file is filled from the grid's current source rather than read.
                SaveGridLayoutToFile(e.StoreType);
                UI.VisualCues.Grid.IsEnabled = true;
            }
        }

        private void OnStorageFileDeleted(object sender, FileEventArgs e) {
            if (IsLayoutGridFile(e)) {
                UI.VisualCues.Grid.GridSource = UI.VisualCues.Grid.DefaultGridSource;
                UI.VisualCues.Grid.IsEnabled = false;
            }
        }

        private void OnStorageFileModified(object sender, FileEventArgs e) {
            if (IsLayoutGridFile(e)) {
                this.LoadGridLayoutFromFile(e.StoreType);
                UI.VisualCues.Grid.IsEnabled = true;
            }
        }

        private void LoadGridLayoutFromFile(int storeType) {
            StorageFolder folder = service.GetFolder(storeType);
            try {
                // Waits up to one second for the open; reading Result afterwards blocks until it
                // completes. The whole file text becomes the new GridSource.
                Task<Stream> openTask = folder.OpenStreamForReadAsync("spy.grid");
                openTask.Wait(1000);
                using (Stream stream = openTask.Result)
                using (StreamReader reader = new StreamReader(stream)) {
                    UI.VisualCues.Grid.GridSource = reader.ReadToEnd();
                }
            }
            catch (FileNotFoundException) {
                // No default grid file found
            }
        }

        private void SaveGridLayoutToFile(int storeType) {
            StorageFolder folder = service.GetFolder(storeType);
            // ReplaceExisting overwrites any earlier content, and disposing the writer first
            // flushes the text before the stream closes.
            using (Stream stream = folder.OpenStreamForWriteAsync("spy.grid", CreationCollisionOption.ReplaceExisting).Result)
            using (StreamWriter writer = new StreamWriter(stream)) {
                writer.Write(UI.VisualCues.Grid.GridSource);
            }
        }
    }
}
