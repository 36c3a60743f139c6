/*
 * Walks every .txt file under the source directory in ordinal path order. Each file name is split
 * at its first dot into an asset name and a kind, and the parsed SourceText goes to the writer for
 * that kind. List kinds get the output directory and other kinds a single .xnb path. Main returns
 * 2 on bad usage, 1 at the first unknown kind, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// The game's content step: ContentBuilder SOURCE_DIR OUTPUT_DIR reads the plain-text content sources and writes
	/// the .xnb files (and the .ogg files that songs play) that the game's ContentManager loads.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: ContentBuilder SOURCE_DIR OUTPUT_DIR");
				return 2;
			}
			string source = Path.GetFullPath(args[0]);
			string output = Path.GetFullPath(args[1]);

			// The ordinal sort fixes the processing order, whatever order the file system
			// enumerates in.
			foreach (var file in Directory.GetFiles(source, "*.txt", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string relative = Path.GetRelativePath(source, file).Replace('\\', '/');
				string directory = Path.GetDirectoryName(relative);
				string fileName = Path.GetFileName(relative);
				// For "Fonts/Main.font.txt", assetName is "Main", kind is ".font.txt" and
				// assetPath is OUTPUT_DIR/Fonts/Main.xnb.
				string assetName = fileName.Substring(0, fileName.IndexOf('.'));
				string kind = fileName.Substring(assetName.Length);
				string assetPath = Path.Combine(output, directory, assetName + ".xnb");
				var text = new SourceText(file);

				switch (kind)
				{
					case ".textures.txt": TextureWriter.WriteList(text, Path.Combine(output, directory)); break;
					// FontWriter takes the output root and a relative asset name because it also
					// writes the page texture under the root, using the page name from the source.
					case ".font.txt": FontWriter.Write(text, output, Path.Combine(directory, assetName)); break;
					case ".atlas.txt": TextureAtlasWriter.Write(text, assetPath); break;
					case ".strings.txt": StringTableWriter.Write(text, assetPath); break;
					case ".entity.txt": EntityWriter.Write(text, assetPath); break;
					case ".map.txt": GameMapWriter.Write(text, assetPath); break;
					case ".item.txt": ItemWriter.Write(text, assetPath); break;
					case ".effects.txt": EffectWriter.WriteList(text, Path.Combine(output, directory)); break;
					case ".sounds.txt": AudioWriter.WriteSounds(text, Path.Combine(output, directory)); break;
					case ".music.txt": AudioWriter.WriteMusic(text, Path.Combine(output, directory)); break;
					default:
						Console.Error.WriteLine($"{relative}: unknown kind of content source '{kind}'");
						// Stopping here leaves later files unprocessed, while files already
						// written stay in place.
						return 1;
				}
			}
			return 0;
		}
	}
}
