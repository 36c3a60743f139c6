/*
 * Deserializes a texture atlas from compiled content. It reads an entry count, then, for each
 * entry, a name, a texture asset name and four integers that form the region rectangle, and
 * returns a newly built atlas.
 */
namespace Yggdrasil.Content
{
    using Microsoft.Xna.Framework.Content;

    public sealed class TextureAtlasReader : ContentTypeReader<Yggdrasil.Utilities.TextureAtlas>
    {
        protected override Yggdrasil.Utilities.TextureAtlas Read(ContentReader reader, Yggdrasil.Utilities.TextureAtlas existingInstance)
        {
            existingInstance = existingInstance ?? new Yggdrasil.Utilities.TextureAtlas();

            Yggdrasil.Utilities.TextureAtlas textureAtlas = new Yggdrasil.Utilities.TextureAtlas();

            // Values are read in a fixed order: the count, then for each entry the name, asset, x,
            // y, width and height. That order must match how the content was written. A count of
            // zero yields an empty atlas.
            int entryCount = reader.ReadInt32();
            for (int idx = 0; idx < entryCount; idx++)
            {
                string entryName = reader.ReadString();
                string textureAssetName = reader.ReadString();

                int x = reader.ReadInt32();
                int y = reader.ReadInt32();
                int width = reader.ReadInt32();
                int height = reader.ReadInt32();

                textureAtlas[entryName] = new Yggdrasil.Utilities.TextureAtlas.Entry()
                {
                    TextureAssetName = textureAssetName,
                    TextureRegion = new Microsoft.Xna.Framework.Rectangle(x, y, width, height)
                };
            }

            return (textureAtlas);
        }
    }
}
