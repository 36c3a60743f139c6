using System.IO;

namespace ContentBuilder
{
	/// <summary>Writes a Texture2D .xnb (MonoGame's Texture2DReader) holding a plain white placeholder.</summary>
	public static class TextureWriter
	{
		/// <summary>
		/// Textures/*.textures.txt: one line "name width height" per texture.
		/// </summary>
		public static void WriteList(SourceText source, string outputDir)
		{
			foreach (var line in source.Lines)
			{
				var words = SourceText.Words(line);
				// Each line must hold at least three words: name, width, height.
				WriteWhite(Path.Combine(outputDir, words[0] + ".xnb"), SourceText.Int(words[1]), SourceText.Int(words[2]));
			}
		}

		public static void WriteWhite(string path, int width, int height)
		{
			Xnb.Write(path, new[] { Xnb.Texture2DReader }, writer =>
			{
				writer.Write(0); // SurfaceFormat.Color
				writer.Write(width);
				writer.Write(height);
				writer.Write(1); // mip levels
				// SurfaceFormat.Color takes 4 bytes a pixel, so 64x32 gives 8192 bytes. All 0xFF
				// is opaque white.
				var pixels = new byte[width * height * 4];
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = 0xFF;
				writer.Write(pixels.Length);
				writer.Write(pixels);
			});
		}
	}
}
