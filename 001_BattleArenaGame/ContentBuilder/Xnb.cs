using System;
using System.IO;

namespace ContentBuilder
{
	/// <summary>
	/// Writes the .xnb container that MonoGame's ContentManager opens: the header ('XNB', platform 'd' for DesktopGL,
	/// version 5, flags, file size), the list of type readers, the shared resource count, then the object itself,
	/// which starts with the 1-based index of its type reader.
	/// </summary>
	public static class Xnb
	{
		public const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
		public const string EffectReader = "Microsoft.Xna.Framework.Content.EffectReader, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
		public const string SoundEffectReader = "Microsoft.Xna.Framework.Content.SoundEffectReader, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
		public const string SongReader = "Microsoft.Xna.Framework.Content.SongReader, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
		public const string Int32Reader = "Microsoft.Xna.Framework.Content.Int32Reader, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
		public const string BitmapFontReader = "Lust.Content.BitmapFontReader, Lust";
		public const string TextureAtlasReader = "Yggdrasil.Content.TextureAtlasReader, Yggdrasil";
		public const string StringTableReader = "Yggdrasil.Content.StringTableReader, Yggdrasil";
		public const string EntityReader = "Yggdrasil.Content.EntityReader, Yggdrasil";
		public const string GameMapReader = "CydeNo.Content.GameMapReader, CydeNo";
		public const string ItemReader = "CydeNo.Content.ItemReader, CydeNo";

		/// <summary>
		/// Writes <paramref name="path"/>. The object is read by the first reader of <paramref name="readers"/>;
		/// further readers serve values inside it that are read with ContentReader.ReadObject.
		/// </summary>
		public static void Write(string path, string[] readers, Action<BinaryWriter> writeObject)
		{
			var body = new MemoryStream();
			using (var writer = new BinaryWriter(body))
			{
				Write7BitEncodedInt(writer, readers.Length);
				foreach (var reader in readers)
				{
					writer.Write(reader);
					writer.Write(0); // reader version
				}
				Write7BitEncodedInt(writer, 0); // shared resources
				Write7BitEncodedInt(writer, 1); // the object's type reader index (1-based)
				writeObject(writer);
			}

			var bytes = body.ToArray();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var file = new BinaryWriter(File.Create(path)))
			{
				file.Write((byte)'X');
				file.Write((byte)'N');
				file.Write((byte)'B');
				file.Write((byte)'d');
				file.Write((byte)5);
				file.Write((byte)0); // flags: Reach profile, not compressed
				file.Write(10 + bytes.Length);
				file.Write(bytes);
			}
		}

		public static void Write7BitEncodedInt(BinaryWriter writer, int value)
		{
			uint v = (uint)value;
			while (v >= 0x80)
			{
				writer.Write((byte)(v | 0x80));
				v >>= 7;
			}
			writer.Write((byte)v);
		}
	}
}
