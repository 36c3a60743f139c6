/*
 * Deserializes a bitmap font from a content stream in one fixed field order: font info,
 * character-set metrics, page textures, then each character descriptor with its kerning pairs.
 * Every read must match the writer's order exactly, since one mismatched field shifts all later
 * ones. Page textures are loaded through the reader's ContentManager as they are read, and the
 * result fills the passed instance or a new BitmapFont.
 */
using SolnoLix.Core.Extensions;
using Lust.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lust.Content
{
	/// <summary>
	/// Reads BitmapFont instances that have been exported in the .lfx format.
	/// </summary>
	public sealed class BitmapFontReader : ContentTypeReader<BitmapFont>
	{
		protected override BitmapFont Read(ContentReader reader, BitmapFont existingInstance)
		{
			// A reused instance keeps its object, but its CharacterSet is replaced below, so
			// earlier character data is dropped.
			existingInstance = existingInstance ?? new BitmapFont();

			//Read font info...
			existingInstance.Name = reader.ReadString();
			existingInstance.Size = reader.ReadInt32();
			existingInstance.IsBold = reader.ReadBoolean();
			existingInstance.IsItalic = reader.ReadBoolean();
			existingInstance.OutlineThickness = reader.ReadInt32();

			//Read character set...
			existingInstance.CharacterSet = new CharacterSet();
			existingInstance.CharacterSet.LineHeight = reader.ReadInt32();
			existingInstance.CharacterSet.Base = reader.ReadInt32();
			existingInstance.CharacterSet.WidthScale = reader.ReadInt32();
			existingInstance.CharacterSet.HeightScale = reader.ReadInt32();
			// This one count sizes both PageAssetNames and Pages, so name i and texture i stay
			// index-aligned.
			existingInstance.CharacterSet.PageAssetNames = new String[reader.ReadInt32()];
			existingInstance.CharacterSet.Pages = new Texture2D[existingInstance.CharacterSet.PageAssetNames.Length];
			
			for(Int32 i = 0; i < existingInstance.CharacterSet.PageAssetNames.Length; i++)
			{
				existingInstance.CharacterSet.PageAssetNames[i] = reader.ReadString().EnsurePrefixed("Textures/", false);
				// Textures load during the read, so a failing page load aborts the whole font.
				existingInstance.CharacterSet.Pages[i] = reader.ContentManager.Load<Texture2D>(
					existingInstance.CharacterSet.PageAssetNames[i]
					);
			}

			//Read characters...
			var charDescCount = reader.ReadInt32();
			// Descriptors are stored by id, so a repeated id overwrites the earlier entry.
			for(Int32 i = 0; i < charDescCount; i++)
			{
				//Get character info...
				var id = reader.ReadInt32();
				var region = reader.ReadXnaRectangle();
				var offset = reader.ReadXnaPoint();
				var advance = reader.ReadInt32();
				var page = reader.ReadInt32();
				var channel = reader.ReadInt32();

				//Get character pair info...
				var pairCount = reader.ReadInt32();
				// Each pair is read as a char then an Int32; a pairCount of zero yields an empty
				// array.
				var pairs = new List<Tuple<Char, Int32>>(pairCount);
				for (Int32 j = 0; j < pairCount; j++)
					pairs.Add(new Tuple<Char, int>(reader.ReadChar(), reader.ReadInt32()));

				//Add them...
				existingInstance.CharacterSet.characterDescriptors[id] = new CharacterDescriptor()
				{
					Id = id,
					TextureRegion = region,
					Offset = offset,
					Advance = advance,
					Page = page,
					Channel = channel,

					KerningPairs = pairs.ToArray()
				};
			}

			return existingInstance;
		}
	}
}
