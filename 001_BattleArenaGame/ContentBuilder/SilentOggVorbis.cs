using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
	/// <summary>
	/// Writes an Ogg Vorbis stream of silence (Vorbis I specification), for the .ogg file that a Song .xnb points to.
	/// The setup header holds the least a decoder needs (one codebook, one floor 1, one residue, one mapping, one
	/// mode with short blocks); every audio packet marks its floor unused, which decodes to silence.
	/// </summary>
	public static class SilentOggVorbis
	{
		const int ShortBlockExponent = 8;   // 256 samples
		const int LongBlockExponent = 11;   // 2048 samples

		sealed class BitWriter
		{
			readonly List<byte> bytes = new List<byte>();
			int bit;

			public void Write(uint value, int count)
			{
				for (int i = 0; i < count; i++)
				{
					if (bit == 0)
						bytes.Add(0);
					if (((value >> i) & 1) != 0)
						bytes[bytes.Count - 1] |= (byte)(1 << bit);
					bit = (bit + 1) & 7;
				}
			}

			public void WriteBytes(byte[] data)
			{
				foreach (var b in data)
					Write(b, 8);
			}

			public byte[] ToArray() => bytes.ToArray();
		}

		static void WriteCommonHeader(BitWriter w, int type)
		{
			w.Write((uint)type, 8);
			w.WriteBytes(Encoding.ASCII.GetBytes("vorbis"));
		}

		static byte[] IdentificationHeader(int sampleRate)
		{
			var w = new BitWriter();
			WriteCommonHeader(w, 1);
			w.Write(0, 32);                  // vorbis_version
			w.Write(1, 8);                   // audio_channels
			w.Write((uint)sampleRate, 32);   // audio_sample_rate
			w.Write(0, 32);                  // bitrate_maximum
			w.Write(0, 32);                  // bitrate_nominal
			w.Write(0, 32);                  // bitrate_minimum
			w.Write(ShortBlockExponent, 4);  // blocksize_0
			w.Write(LongBlockExponent, 4);   // blocksize_1
			w.Write(1, 1);                   // framing_flag
			return w.ToArray();
		}

		static byte[] CommentHeader()
		{
			var vendor = Encoding.UTF8.GetBytes("BattleArenaGame content step");
			var w = new BitWriter();
			WriteCommonHeader(w, 3);
			w.Write((uint)vendor.Length, 32);
			w.WriteBytes(vendor);
			w.Write(0, 32);                  // user_comment_list_length
			w.Write(1, 1);                   // framing_bit
			return w.ToArray();
		}

		static byte[] SetupHeader()
		{
			var w = new BitWriter();
			WriteCommonHeader(w, 5);

			w.Write(0, 8);                   // vorbis_codebook_count - 1
			w.Write(0x564342, 24);           // codebook sync pattern
			w.Write(1, 16);                  // codebook_dimensions
			w.Write(2, 24);                  // codebook_entries
			w.Write(0, 1);                   // ordered
			w.Write(0, 1);                   // sparse
			w.Write(0, 5);                   // entry 0: length 1
			w.Write(0, 5);                   // entry 1: length 1
			w.Write(0, 4);                   // codebook_lookup_type: none

			w.Write(0, 6);                   // vorbis_time_count - 1
			w.Write(0, 16);                  // time domain transform: placeholder 0

			w.Write(0, 6);                   // vorbis_floor_count - 1
			w.Write(1, 16);                  // floor type 1
			w.Write(1, 5);                   // floor1_partitions
			w.Write(0, 4);                   // partition 0: class 0
			w.Write(0, 3);                   // class 0: dimensions - 1
			w.Write(0, 2);                   // class 0: subclasses
			w.Write(0, 8);                   // class 0: subclass book + 1 (none)
			w.Write(0, 2);                   // floor1_multiplier - 1
			w.Write(ShortBlockExponent - 1, 4); // rangebits: the X list ends at half the short block
			w.Write(1 << (ShortBlockExponent - 2), ShortBlockExponent - 1); // X of partition 0: a quarter block

			w.Write(0, 6);                   // vorbis_residue_count - 1
			w.Write(0, 16);                  // residue type 0
			w.Write(0, 24);                  // residue_begin
			w.Write(0, 24);                  // residue_end
			w.Write(31, 24);                 // residue_partition_size - 1
			w.Write(0, 6);                   // residue_classifications - 1
			w.Write(0, 8);                   // residue_classbook
			w.Write(0, 3);                   // cascade low bits
			w.Write(0, 1);                   // no high bits

			w.Write(0, 6);                   // vorbis_mapping_count - 1
			w.Write(0, 16);                  // mapping type 0
			w.Write(0, 1);                   // one submap
			w.Write(0, 1);                   // no coupling
			w.Write(0, 2);                   // reserved
			w.Write(0, 8);                   // submap 0: time configuration (unused)
			w.Write(0, 8);                   // submap 0: floor
			w.Write(0, 8);                   // submap 0: residue

			w.Write(0, 6);                   // vorbis_mode_count - 1
			w.Write(0, 1);                   // blockflag: short blocks
			w.Write(0, 16);                  // windowtype
			w.Write(0, 16);                  // transformtype
			w.Write(0, 8);                   // mapping

			w.Write(1, 1);                   // framing flag
			return w.ToArray();
		}

		// Audio packet: packet type 0 (audio), mode 0 (no bits with one mode), floor of the one channel unused.
		static readonly byte[] SilentPacket = { 0 };

		public static void Write(string path, int sampleRate, int milliseconds)
		{
			int half = (1 << ShortBlockExponent) / 2;
			int samples = (int)((long)sampleRate * milliseconds / 1000);
			int packets = (samples + half - 1) / half + 1; // the first packet yields no samples
			int serial = 0x0BA77E5;

			using (var stream = File.Create(path))
			{
				int sequence = 0;
				WritePage(stream, 0x02, 0, serial, sequence++, new List<byte[]> { IdentificationHeader(sampleRate) });
				WritePage(stream, 0x00, 0, serial, sequence++, new List<byte[]> { CommentHeader(), SetupHeader() });

				int written = 0;
				while (written < packets)
				{
					int count = Math.Min(200, packets - written);
					var page = new List<byte[]>();
					for (int i = 0; i < count; i++)
						page.Add(SilentPacket);
					written += count;
					long granule = Math.Min((long)(written - 1) * half, samples);
					WritePage(stream, written == packets ? 0x04 : 0x00, granule, serial, sequence++, page);
				}
			}
		}

		static void WritePage(Stream stream, int headerType, long granule, int serial, int sequence, List<byte[]> packets)
		{
			var lacing = new List<byte>();
			var body = new MemoryStream();
			foreach (var packet in packets)
			{
				int length = packet.Length;
				while (length >= 255)
				{
					lacing.Add(255);
					length -= 255;
				}
				lacing.Add((byte)length);
				body.Write(packet, 0, packet.Length);
			}
			if (lacing.Count > 255)
				throw new InvalidOperationException("Ogg page too large");

			var page = new MemoryStream();
			var w = new BinaryWriter(page);
			w.Write(Encoding.ASCII.GetBytes("OggS"));
			w.Write((byte)0);            // stream structure version
			w.Write((byte)headerType);
			w.Write(granule);
			w.Write(serial);
			w.Write(sequence);
			w.Write(0);                  // CRC, filled in below
			w.Write((byte)lacing.Count);
			w.Write(lacing.ToArray());
			w.Write(body.ToArray());
			w.Flush();

			var bytes = page.ToArray();
			BitConverter.GetBytes(Crc(bytes)).CopyTo(bytes, 22);
			stream.Write(bytes, 0, bytes.Length);
		}

		static uint Crc(byte[] data)
		{
			uint crc = 0;
			foreach (var b in data)
			{
				crc ^= (uint)b << 24;
				for (int i = 0; i < 8; i++)
					crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
			}
			return crc;
		}
	}
}
