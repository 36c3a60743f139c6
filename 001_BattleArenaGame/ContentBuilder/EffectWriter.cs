using System;
using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// Writes pass-through Effect .xnb files (MonoGame's EffectReader: int32 size, then the MGFX bytecode).
	/// The bytecode is MonoGame's own sprite effect, taken from MonoGame.Framework.dll, with its one pass's vertex
	/// shader removed: a pass without a vertex shader keeps SpriteBatch's own vertex shader (and so its transform),
	/// and the sprite pixel shader draws each sprite unchanged. The effect key in the header is changed so that
	/// the graphics device's effect cache does not hand back the original sprite effect.
	/// </summary>
	public static class EffectWriter
	{
		/// <summary>
		/// Name of the manifest resource inside the MonoGame assembly that holds its sprite
		/// effect's MGFX bytecode.
		/// </summary>
		const string Resource = "Microsoft.Xna.Framework.Platform.Graphics.Effect.Resources.SpriteEffect.ogl.mgfxo";

		/// <summary>
		/// Returns a fresh copy on every call, so callers may keep the array without sharing it.
		/// </summary>
		public static byte[] PassThroughBytecode()
		{
			var assembly = typeof(Microsoft.Xna.Framework.Game).Assembly;
			byte[] code;
			using (var stream = assembly.GetManifestResourceStream(Resource))
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				code = memory.ToArray();
			}

			// Layout of the end of the file: ... pass { name, annotations, int32 vertex shader index,
			// int32 pixel shader index, blend/depth/rasterizer state present flags } "MGFX".
			int n = code.Length;
			// Both ends must read "MGFX", and the three bytes before the trailer must be zero.
			// That means the last pass has no blend, depth or rasterizer state, so its two shader
			// indices sit directly before those flags.
			if (System.Text.Encoding.ASCII.GetString(code, 0, 4) != "MGFX" || System.Text.Encoding.ASCII.GetString(code, n - 4, 4) != "MGFX"
				|| code[n - 5] != 0 || code[n - 6] != 0 || code[n - 7] != 0)
				throw new InvalidDataException("MonoGame's sprite effect bytecode has an unexpected layout.");
			// For a file of length n: n-4 holds "MGFX", n-7..n-5 hold the flags, n-11 holds the
			// pixel shader index and n-15 the vertex shader index.
			int vertexShaderIndexAt = n - 7 - 8;
			int vertexShader = BitConverter.ToInt32(code, vertexShaderIndexAt);
			int pixelShader = BitConverter.ToInt32(code, vertexShaderIndexAt + 4);
			// The sprite effect is expected to hold exactly two shaders, one for each stage,
			// indexed 0 and 1.
			if (vertexShader < 0 || vertexShader > 1 || pixelShader < 0 || pixelShader > 1 || vertexShader == pixelShader)
				throw new InvalidDataException("MonoGame's sprite effect bytecode has an unexpected pass layout.");

			// An index of -1 marks the pass as having no vertex shader.
			BitConverter.GetBytes(-1).CopyTo(code, vertexShaderIndexAt);
			// Header: "MGFX", version byte, profile byte, int32 effect key.
			int key = BitConverter.ToInt32(code, 6);
			// XOR with a nonzero constant always yields a different key, so the cache entry can
			// never match the unmodified effect.
			BitConverter.GetBytes(key ^ 0x5A5A5A5A).CopyTo(code, 6);
			return code;
		}

		/// <summary>Effects/*.effects.txt: one effect name a line.</summary>
		public static void WriteList(SourceText source, string outputDir)
		{
			// Built once; every listed effect gets the same bytecode.
			var code = PassThroughBytecode();
			foreach (var name in source.Lines)
			{
				Xnb.Write(Path.Combine(outputDir, name + ".xnb"), new[] { Xnb.EffectReader }, writer =>
				{
					writer.Write(code.Length);
					writer.Write(code);
				});
			}
		}
	}
}
