using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// Writes a TextureAtlas .xnb in the layout of Yggdrasil.Content.TextureAtlasReader.
	/// Source lines: "entry name | texture asset | x y width height".
	/// </summary>
	public static class TextureAtlasWriter
	{
		public static void Write(SourceText source, string path)
		{
			var entries = source.Lines.Select(l => l.Split('|').Select(p => p.Trim()).ToArray()).ToList();
			Xnb.Write(path, new[] { Xnb.TextureAtlasReader }, writer =>
			{
				writer.Write(entries.Count);
				foreach (var entry in entries)
				{
					writer.Write(entry[0]);
					writer.Write(entry[1]);
					foreach (var number in SourceText.Words(entry[2]))
						writer.Write(SourceText.Int(number));
				}
			});
		}
	}
}
