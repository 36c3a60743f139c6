using System.IO;

namespace ContentBuilder
{
	/// <summary>
	/// Writes silent audio: SoundEffect .xnb (MonoGame's SoundEffectReader: WAVEFORMATEX header, PCM data, loop start,
	/// loop length, duration) and Song .xnb (MonoGame's SongReader: the path of the song file relative to the .xnb,
	/// then the duration in milliseconds as an Int32 object) with the Ogg Vorbis file beside it.
	/// Source lines: "name milliseconds".
	/// </summary>
	public static class AudioWriter
	{
		const int SampleRate = 22050;

		public static void WriteSounds(SourceText source, string outputDir)
		{
			foreach (var line in source.Lines)
			{
				var words = SourceText.Words(line);
				int milliseconds = SourceText.Int(words[1]);
				int samples = SampleRate * milliseconds / 1000;
				Xnb.Write(Path.Combine(outputDir, words[0] + ".xnb"), new[] { Xnb.SoundEffectReader }, writer =>
				{
					writer.Write(18);                 // WAVEFORMATEX size
					writer.Write((short)1);           // PCM
					writer.Write((short)1);           // mono
					writer.Write(SampleRate);
					writer.Write(SampleRate * 2);     // bytes per second
					writer.Write((short)2);           // block align
					writer.Write((short)16);          // bits per sample
					writer.Write((short)0);           // extra size
					writer.Write(samples * 2);
					writer.Write(new byte[samples * 2]);
					writer.Write(0);                  // loop start
					writer.Write(0);                  // loop length
					writer.Write(milliseconds);
				});
			}
		}

		/// <summary>
		/// Pride's AudioManager.LoadMusic loads "Music/&lt;name&gt;.wma", so the Song .xnb is "&lt;name&gt;.wma.xnb";
		/// the song file beside it is "&lt;name&gt;.ogg", the format MonoGame DesktopGL plays.
		/// </summary>
		public static void WriteMusic(SourceText source, string outputDir)
		{
			foreach (var line in source.Lines)
			{
				var words = SourceText.Words(line);
				int milliseconds = SourceText.Int(words[1]);
				Directory.CreateDirectory(outputDir);
				SilentOggVorbis.Write(Path.Combine(outputDir, words[0] + ".ogg"), SampleRate, milliseconds);
				Xnb.Write(Path.Combine(outputDir, words[0] + ".wma.xnb"), new[] { Xnb.SongReader, Xnb.Int32Reader }, writer =>
				{
					writer.Write(words[0] + ".ogg");
					Xnb.Write7BitEncodedInt(writer, 2); // Int32Reader
					writer.Write(milliseconds);
				});
			}
		}
	}
}
