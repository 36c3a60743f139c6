using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Lust;

namespace Yggdrasil.Utilities
{
    /// <summary>
    /// Represents a texture atlas, a container holding many smaller textures in one large texture.
    /// </summary>
    public sealed class TextureAtlas
    {
        #region Entry Class
        /// <summary>
        /// Represents an entry into a texture atlas.
        /// </summary>
        public sealed class Entry
        {
            #region Properties

            /// <summary>
            /// The texture asset name.
            /// </summary>
            public string TextureAssetName { get; set; }

            /// <summary>
            /// The texture region corresponding to this entry.
            /// </summary>
            public Rectangle TextureRegion { get; set; }

            #endregion
        }
        #endregion

        #region Indexers

        /// <summary>
        /// Gets or sets the entry corresponding to a specific key.
        /// </summary>
        /// <param name="key">A key corresponding to a texture region.</param>
        /// <returns>The entry, or null if the key is not present.</returns>
        public Entry this[string key]
        {
            get
            {
                // The key check makes a missing key return null instead of throwing; keys compare
                // case-sensitively, and a null key still throws.
                if (entries.ContainsKey(key))
                {
                    return entries[key];
                }

                return null;
            }
            set
            {
                // Assigning to an existing key replaces its entry rather than throwing, unlike
                // Dictionary.Add.
                entries[key] = value;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new texture atlas.
        /// </summary>
        public TextureAtlas()
        {
            entries = new Dictionary<string, Entry>();
        }

        #endregion

        #region Member Methods

        /// <summary>
        /// Gets the texture asset name for an entry.
        /// </summary>
        /// <param name="key">The key to retrieve.</param>
        /// <returns>The texture asset name.</returns>
        public string GetEntryTextureAssetName(string key)
        {
            Entry entry;
            if (entries.TryGetValue(key, out entry))
            {
                return entry.TextureAssetName;
            }

            // A missing key yields an empty name rather than null, so callers cannot tell it apart
            // from an entry stored with an empty name.
            return string.Empty;
        }

        /// <summary>
        /// Gets the texture region for an entry.
        /// </summary>
        /// <param name="key">The key to retrieve.</param>
        /// <returns>The texture region.</returns>
        public Rectangle? GetEntryTextureRegion(string key)
        {
            Entry entry;
            if (entries.TryGetValue(key, out entry))
            {
                // The region is returned as a nullable so that a missing key stays distinguishable
                // from an entry whose region is an empty rectangle.
                return entry.TextureRegion;
            }

            return null;
        }

        #endregion

        #region Fields

        Dictionary<string, Entry> entries;

        #endregion
    }
}
