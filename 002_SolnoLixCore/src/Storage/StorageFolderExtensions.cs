using System;
using System.IO;

namespace SolnoLix.Core.Storage {
    /// <summary>
    /// Takes advantage of <see cref="Environment.SpecialFolder"/> retrieves 
    /// the absolute storage path for each <see cref="StorageFolder"/>.
    /// </summary>
    public static class StorageFolderExtensions {
        /// <summary>
        /// Gets the full path of this storage folder value.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="perUserFolder">if set to <c>true</c> [per user folder].</param>
        /// <param name="context">The context.</param>
        /// <returns>The full path.</returns>
        public static string GetFullPath(this StorageFolder folder, bool perUserFolder, object context) {
            // Only Data passes SpecialFolderOption.Create, so only the documents folder is created
            // when missing. The other folders are returned without being created.
            if (folder == StorageFolder.Data)
                return Environment.GetFolderPath(perUserFolder ? Environment.SpecialFolder.MyDocuments : Environment.SpecialFolder.CommonDocuments, Environment.SpecialFolderOption.Create);
            else if (folder == StorageFolder.Music)
                return Environment.GetFolderPath(perUserFolder ? Environment.SpecialFolder.MyMusic : Environment.SpecialFolder.CommonMusic);
            else if (folder == StorageFolder.Pictures)
                return Environment.GetFolderPath(perUserFolder ? Environment.SpecialFolder.MyPictures : Environment.SpecialFolder.CommonPictures);
            else if (folder == StorageFolder.Movies)
                return Environment.GetFolderPath(perUserFolder ? Environment.SpecialFolder.MyVideos : Environment.SpecialFolder.CommonVideos);
            else
                throw new ArgumentException(string.Format("The value {0} is not a valid storage folder.", folder), "folder");
        }

        /// <summary>
        /// Gets the full path of the storage folder combined with the relative path.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="perUserFolder">if set to <c>true</c> [per user folder].</param>
        /// <param name="context">The context.</param>
        /// <returns>The full path.</returns>
        public static string GetFullPath(this StorageFolder folder, string relativePath, bool perUserFolder, object context) {
            // Path.Combine returns relativePath alone when it is rooted, ignoring the storage
            // folder. A null relativePath throws.
            return Path.Combine(folder.GetFullPath(perUserFolder, context), relativePath);
        }
    }
}
