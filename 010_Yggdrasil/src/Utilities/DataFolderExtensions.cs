using SolnoLix.Core.Storage;
using System;
using System.IO;
using Yggdrasil.Core;

namespace Yggdrasil.Utilities
{
    /// <summary>
    /// Provides additional functionality for data folder enumerators.
    /// </summary>
    public static class DataFolderExtensions
    {
        /// <summary>
        /// Determines the fully-qualified file path for the files of this data folder.
        /// </summary>
        /// <param name="folder">The data folder enumeration to evaluate.</param>
        /// <param name="perUserFolder">Whether to use a per-user folder.</param>
        /// <param name="gameEngine">An instance of the game engine being used.</param>
        /// <returns>The fully-qualified file path for the data folder.</returns>
        /// <exception cref="ArgumentException">Thrown if the folder is not a valid data folder.</exception>
        public static string GetFullPath(this DataFolder folder,
            bool perUserFolder, GameEngineBase gameEngine)
        {
            // The base folder comes from the static GameEngineBase.Activity, not from the
            // gameEngine argument. The argument only supplies DataFolderPath.
            string structureFolder = StorageFolder.Data.GetFullPath( perUserFolder, GameEngineBase.Activity );

            // Data and DownloadableContent resolve to the same directory.
            if( folder == DataFolder.Data )
                return Path.Combine( structureFolder, gameEngine.DataFolderPath );
            if( folder == DataFolder.Screenshots )
                return Path.Combine( structureFolder, gameEngine.DataFolderPath, "Screenshots" );
            if( folder == DataFolder.Saves )
                return Path.Combine( structureFolder, gameEngine.DataFolderPath, "Saves" );
            if( folder == DataFolder.DownloadableContent )
                return Path.Combine( structureFolder, gameEngine.DataFolderPath );

            // Any enum value not handled above, including a cast integer, ends up here.
            throw new ArgumentException( string.Format( "The value {0} is not a valid data folder.", folder ), "folder" );
        }

        /// <summary>
        /// Determines the fully-qualified file path for the files of this data folder.
        /// </summary>
        /// <param name="folder">The data folder enumeration to evaluate.</param>
        /// <param name="relativePath">Apply content subdirectory to get subdirectory content files</param>
        /// <param name="perUserFolder">Whether to use a per-user folder.</param>
        /// <param name="gameEngine">An instance of the game engine being used.</param>
        /// <returns>The fully-qualified file path for the data folder.</returns>
        /// <exception cref="ArgumentException">Thrown if the folder is not a valid data folder.</exception>
        public static string GetFullPath(this DataFolder folder, string relativePath,
            bool perUserFolder, GameEngineBase gameEngine)
        {
            // If relativePath is rooted, Path.Combine discards the data folder and returns
            // relativePath alone.
            return Path.Combine(folder.GetFullPath(perUserFolder, gameEngine), relativePath);
        }
    }
}
