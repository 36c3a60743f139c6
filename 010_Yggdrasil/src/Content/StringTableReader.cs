/*
 * Deserializes a StringTable from the content pipeline by reading a 32-bit entry count and then
 * that many key/value string pairs. The pairs go into the existing instance when one is given, or
 * into a new one otherwise.
 */
namespace Yggdrasil.Content
{
    using System;

    using Microsoft.Xna.Framework.Content;

    using Yggdrasil.Utilities;

    public sealed class StringTableReader : ContentTypeReader<StringTable>
    {
        #region Methods

        protected override StringTable Read(ContentReader reader, StringTable existingInstance)
        {
            existingInstance = existingInstance ?? new StringTable();
            Int32 count = reader.ReadInt32();
            for (Int32 i = 0; i < count; i++)
                existingInstance[reader.ReadString()] = reader.ReadString();

            return existingInstance;
        }

        #endregion
    }
}
