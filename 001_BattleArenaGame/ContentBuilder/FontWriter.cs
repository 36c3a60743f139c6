using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// Writes a BitmapFont .xnb in the layout of Lust.Content.BitmapFontReader, and its page texture
	/// (a plain white placeholder whose blank glyph cells are laid out in rows of 16).
	/// </summary>
	public static class FontWriter
	{
		const int GlyphsPerRow = 16;

		public static void Write(SourceText source, string contentDir, string assetName)
		{
			int first = SourceText.Int(SourceText.Words(source.Get("chars"))[0]);
			int last = SourceText.Int(SourceText.Words(source.Get("chars"))[1]);
			int lineHeight = source.GetInt("line-height");
			int baseLine = source.GetInt("base");
			string page = source.Get("page");

			// Advance of each character: "advance N" sets the default, "advance N chars" the given characters.
			var advances = new Dictionary<char, int>();
			int defaultAdvance = 0;
			foreach (var value in source.All("advance"))
			{
				var (number, chars) = SourceText.Split(value);
				if (chars.Length == 0)
					defaultAdvance = SourceText.Int(number);
				else
					foreach (var c in chars.Where(c => c != ' '))
						advances[c] = SourceText.Int(number);
			}
			advances[' '] = source.GetInt("advance-space", defaultAdvance);

			int count = last - first + 1;
			int cellWidth = Math.Max(defaultAdvance, advances.Values.Max()) + 1;
			int cellHeight = baseLine + 1;
			int pageWidth = GlyphsPerRow * cellWidth;
			int pageHeight = (count + GlyphsPerRow - 1) / GlyphsPerRow * cellHeight;

			Xnb.Write(Path.Combine(contentDir, assetName + ".xnb"), new[] { Xnb.BitmapFontReader }, writer =>
			{
				writer.Write(source.Get("name"));
				writer.Write(source.GetInt("size"));
				writer.Write(bool.Parse(source.Get("bold", "false")));
				writer.Write(bool.Parse(source.Get("italic", "false")));
				writer.Write(source.GetInt("outline", 0));

				writer.Write(lineHeight);
				writer.Write(baseLine);
				writer.Write(pageWidth);   // width scale (BMFont scaleW)
				writer.Write(pageHeight);  // height scale (BMFont scaleH)
				writer.Write(1);           // page count
				writer.Write(page);

				writer.Write(count);
				for (int i = 0; i < count; i++)
				{
					char c = (char)(first + i);
					int advance = advances.TryGetValue(c, out var a) ? a : defaultAdvance;
					int x = i % GlyphsPerRow * cellWidth;
					int y = i / GlyphsPerRow * cellHeight;
					writer.Write((int)c);                              // id
					writer.Write(x);                                   // region
					writer.Write(y);
					writer.Write(c == ' ' ? 0 : Math.Max(1, advance - 1));
					writer.Write(baseLine);
					writer.Write(0);                                   // offset
					writer.Write(0);
					writer.Write(advance);
					writer.Write(0);                                   // page
					writer.Write(15);                                  // channel: all
					writer.Write(0);                                   // kerning pairs
				}
			});

			TextureWriter.WriteWhite(Path.Combine(contentDir, page + ".xnb"), pageWidth, pageHeight);
		}
	}
}
