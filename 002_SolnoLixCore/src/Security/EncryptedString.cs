using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.IO;

using SolnoLix.Core.Extensions;
using SolnoLix.Core.Utilities;

namespace SolnoLix.Core.Security
{
	/// <summary>
	/// Adds privacy to sensitive strings, such as passwords, for the purpose of transitioning these sensitive strings
	/// to different sources (e.g. sending and receiving the encrypted version of a protected password via TCP/IP).
	/// </summary>	
	public sealed class EncryptedString
	{
		/// <summary>
		/// Gets or sets the type of the algorithm.
		/// </summary>
		/// <value>
		/// The type of the algorithm.
		/// </value>
		public AlgorithmType AlgorithmType { get; set; }

		/// <summary>
		/// Gets the data as a byte-array.
		/// </summary>
		/// <value>
		/// The byte data.
		/// </value>
		public byte[] ByteData { get { return Convert.FromBase64String(Data); } }

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>
		/// The data.
		/// </value>
		public string Data
		{
			// The getter decodes or decrypts on every read according to AlgorithmType; nothing is
			// cached.
			get { return GetData(); }
			set { SetData(value); }
		}

		/// <summary>
		/// Gets or sets the salt.
		/// </summary>
		/// <value>
		/// The salt.
		/// </value>
		public byte[] Salt { get; set; }

		/// <summary>
		/// The raw data; stored data is encoded in a manner determined by <see cref="AlgorithmType"/>.
		/// </summary>
		private string rawData = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedString"/> class.
		/// </summary>
		public EncryptedString()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedString"/> class.
		/// </summary>
		/// <param name="algorithmType">Type of the algorithm.</param>
		/// <param name="data">The data to be encoded using the given encoding scheme.</param>
		/// <param name="salt">The salt.</param>
		public EncryptedString(AlgorithmType algorithmType, byte[] data, byte[] salt = null)
		{
			this.AlgorithmType = algorithmType;
			// The bytes are stored as Base64 text first, so with PlainText, Data returns that
			// Base64 string rather than the original bytes.
			SetData(Convert.ToBase64String(data), salt);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedString"/> class.
		/// </summary>
		/// <param name="algorithmType">Type of the algorithm.</param>
		/// <param name="value">The data to be encoded using the given encoding scheme.</param>
		/// <param name="salt">The salt.</param>
		public EncryptedString(AlgorithmType algorithmType, string value, byte[] salt = null)
		{
			this.AlgorithmType = algorithmType;
			SetData(value, salt);
		}

		/// <summary>
		/// Generates a random string-based binary I/O format, where each character of the string
		/// representation denotes the component to be written or read from the provided serialization
		/// format:
		/// T - Type of Encryption (int)
		/// L - Length of plain-text Data (int)
		/// D - Encrypted Data
		/// R - Length of Salt (int)
		/// S - Salt
		/// The order of components is randomized for each call, and the capitalization
		/// of each component's character representation varies randomly as well.
		/// </summary>
		/// <returns>
		/// A string representing the format of an EnryptedString object.
		/// </returns>
		private string GenerateFormat()
		{
			StringBuilder stringBuilder = new StringBuilder();
			Random random = new Random();

			// T always comes first. Only the R/L pair and the S/D pair swap, so L always precedes
			// D and R always precedes S, as in "tRlDs" or "TLrsD".
			stringBuilder.Append(random.NextBoolean() ? 'T' : 't');
			if (random.NextBoolean())
			{
				stringBuilder.Append(random.NextBoolean() ? 'R' : 'r');
				stringBuilder.Append(random.NextBoolean() ? 'L' : 'l');
			}
			else
			{
				stringBuilder.Append(random.NextBoolean() ? 'l' : 'L');
				stringBuilder.Append(random.NextBoolean() ? 'r' : 'R');
			}

			if (random.NextBoolean())
			{
				stringBuilder.Append(random.NextBoolean() ? 'S' : 's');
				stringBuilder.Append(random.NextBoolean() ? 'D' : 'd');
			}
			else
			{
				stringBuilder.Append(random.NextBoolean() ? 'd' : 'D');
				stringBuilder.Append(random.NextBoolean() ? 's' : 'S');
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Gets the unencrypted and unencoded data.
		/// </summary>
		/// <returns></returns>
		public string GetData()
		{
			switch (AlgorithmType)
			{
				case AlgorithmType.PlainText:
					return rawData;

				case AlgorithmType.Encrypted:
					// Salt holds the key in bytes 0-31 and the vector in bytes 32-47, so it must
					// be at least 48 bytes long here.
					string keyString = Convert.ToBase64String(Salt, 0, 32);
					string vectorString = Convert.ToBase64String(Salt, 32, 16);

					var encrypter = new SimpleAES(keyString, vectorString);
					return encrypter.Decrypt(rawData);

				case AlgorithmType.BS1:
				case AlgorithmType.BS2:
					byte[] encodedBytes = Convert.FromBase64String(rawData);
					int appendedSaltLength = (Salt == null) ? 0 : Salt.Length;
					// SetData appended the salt bytes after the text, so they are cut off the end.
					// This relies on Salt still being the array used when encoding.
					return Encoding.ASCII.GetString(encodedBytes, 0, encodedBytes.Length - appendedSaltLength);

				default:
					// ThrowInvalidValue always throws; the return below exists only to satisfy the
					// compiler.
					Debugging.ThrowInvalidValue(AlgorithmType, "AlgorithmType");
					return null;
			}
		}

		/// <summary>
		/// Sets the raw value. Call <see cref="GetData" /> to view the unencoded data.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="salt">The salt; optional for encoding and hashing.</param>
		public void SetData(string value, byte[] salt = null)
		{
			// A null salt argument keeps the previously assigned Salt rather than clearing it.
			Salt = salt ?? Salt;

			switch (AlgorithmType)
			{
				case AlgorithmType.PlainText:
					rawData = value;
					break;

				case AlgorithmType.Encrypted:
					// This tests the argument, not Salt, so omitting salt always produces a fresh
					// key and vector, replacing any existing Salt.
					if (salt == null)
					{
						SimpleAES simpleAES = new SimpleAES(null, null);
						List<byte> list = new List<byte>();
						list.AddRange(Convert.FromBase64String(simpleAES.Key));
						list.AddRange(Convert.FromBase64String(simpleAES.Vector));
						Salt = list.ToArray();
					}

					string key = Convert.ToBase64String(Salt, 0, 32);
					string vector = Convert.ToBase64String(Salt, 32, 16);

					var encrypter = new SimpleAES(key, vector);
					rawData = encrypter.Encrypt(value);

					break;

				case AlgorithmType.BS1:
					// The stored form is the ASCII bytes of value followed by the salt bytes, all
					// Base64-encoded; GetData strips the salt by its length.
					var list1 = new List<byte>(Encoding.ASCII.GetByteCount(value) + (Salt ?? new byte[0]).Length);
					list1.AddRange(Encoding.ASCII.GetBytes(value));
					list1.AddRange(Salt ?? new byte[0]);

					rawData = Convert.ToBase64String(list1.ToArray());
					break;

				case AlgorithmType.BS2:
					var list2 = new List<byte>(Encoding.ASCII.GetByteCount(value) + (Salt ?? new byte[0]).Length);
					list2.AddRange(Encoding.ASCII.GetBytes(value));
					list2.AddRange(Salt ?? new byte[0]);

					rawData = Convert.ToBase64String(list2.ToArray());
					break;
			}
		}

		/// <summary>
		/// Gets the data as a string representation.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return Data;
		}

		/// <summary>
		/// Serializes this instance into a byte-array using the supplied format string.
		/// </summary>
		/// <param name="format">
		/// A string representing the format of an EnryptedString object.
		/// </param>
		/// <returns>
		/// A byte array containing a serialized representation of this instance.
		/// </returns>
		public byte[] GetBytes(string format)
		{
			using (var mStream = new MemoryStream())
			{
				using (var bwriter = new BinaryWriter(mStream))
				{
					ToBinary(bwriter, format);
				}

				return mStream.ToArray();
			}
		}

		/// <summary>
		/// Serializes this instance using the supplied BinaryWriter and format string.
		/// </summary>
		/// <param name="writer">
		/// The BinaryWriter instance to serialize this EncryptedString instance.
		/// </param>
		/// <param name="format">
		/// A string representing the format of an EnryptedString object.
		/// </param>
		public void ToBinary(BinaryWriter writer, string format = null)
		{
			// The format string is written first so that FromBinary can replay the same field
			// order.
			format = format ?? GenerateFormat();

			writer.Write(format);

			// The letters are compared in lower case, so their capitalization carries no meaning;
			// unknown letters write nothing.
			string refined = format.ToLower();
			for (int i = 0; i < refined.Length; ++i)
			{
				switch (refined[i])
				{
					case 't':
						writer.Write((int) AlgorithmType);
						break;
					case 'l':
						byte[] decodedData = new byte[rawData.Length];
						int decodedLength;
						// Encoded algorithms store Base64, so the decoded byte count is written.
						// PlainText data that is not Base64 falls back to its character count.
						writer.Write(Convert.TryFromBase64String(rawData, decodedData, out decodedLength) ? decodedLength : rawData.Length);
						break;
					case 'd':
						writer.Write(rawData);
						break;
					case 'r':
						writer.Write((Salt == null) ? 0 : Salt.Length);
						break;
					case 's':
						// A missing salt is written as an empty Base64 string, so the reader gets
						// an empty array rather than null.
						writer.Write(Convert.ToBase64String(Salt == null ? new byte[0] : Salt));
						break;
				}
			}
		}

		/// <summary>
		/// Reads the specified serialized EncryptedString.
		/// </summary>
		/// <param name="reader">The instance of <see cref="BinaryReader"/> from which the object is to be deserialized.</param>
		/// 
		/// <returns>The deserialized <see cref="EncryptedString"/> instance.</returns>
		public static EncryptedString FromBinary(BinaryReader reader)
		{
			EncryptedString instance = new EncryptedString();
			// The leading format string decides the read order, mirroring ToBinary; letters
			// outside t, l, d, r, s consume nothing.
			string format = reader.ReadString();

			int rawDataLength;
			int saltLength;

			string refined = format.ToLower();
			for (int i = 0; i < refined.Length; ++i)
			{
				switch (refined[i])
				{
					case 't':
						instance.AlgorithmType = (AlgorithmType) reader.ReadInt32();
						break;
					case 'l':
						rawDataLength = reader.ReadInt32();
						break;
					case 'd':
						instance.rawData = reader.ReadString();
						break;
					case 'r':
						saltLength = reader.ReadInt32();
						break;
					case 's':
						instance.Salt = Convert.FromBase64String(reader.ReadString());
						break;
				}
			}

			return instance;
		}
	}
}
