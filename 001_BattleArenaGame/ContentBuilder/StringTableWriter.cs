using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// Writes a StringTable .xnb in the layout of Yggdrasil.Content.StringTableReader.
	/// Source lines: "key = value".
	/// </summary>
	public static class StringTableWriter
	{
		public static void Write(SourceText source, string path)
		{
			var pairs = source.Lines.Select(l => l.Split(new[] { '=' }, 2).Select(p => p.Trim()).ToArray()).ToList();
			Xnb.Write(path, new[] { Xnb.StringTableReader }, writer =>
			{
				writer.Write(pairs.Count);
				foreach (var pair in pairs)
				{
					writer.Write(pair[0]);
					writer.Write(pair[1]);
				}
			});
		}
	}
}
