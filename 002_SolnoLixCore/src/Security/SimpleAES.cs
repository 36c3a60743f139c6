using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SolnoLix.Core.Security
{
	/// <summary>
	/// Encrypts and decrypts strings with AES (256-bit key, 128-bit initialization vector).
	/// </summary>
	public sealed class SimpleAES
	{
		/// <summary>
		/// Gets the key, encoded as base-64.
		/// </summary>
		public string Key { get; private set; }

		/// <summary>
		/// Gets the initialization vector that the instance was made with, encoded as base-64; <see cref="Encrypt"/> draws
		/// a fresh one for each message.
		/// </summary>
		public string Vector { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleAES"/> class.
		/// </summary>
		/// <param name="key">The base-64 key (32 bytes); null generates a random key.</param>
		/// <param name="vector">The base-64 initialization vector (16 bytes); null generates a random vector.</param>
		public SimpleAES(string key, string vector)
		{
			using (Aes aes = Aes.Create())
			{
				aes.KeySize = 256;
				aes.GenerateKey();
				aes.GenerateIV();

				Key = key ?? Convert.ToBase64String(aes.Key);
				Vector = vector ?? Convert.ToBase64String(aes.IV);
			}
		}

		/// <summary>
		/// Encrypts the text with a fresh initialization vector, which leads the encrypted bytes.
		/// </summary>
		/// <param name="text">The plain text.</param>
		/// <returns>The vector and the encrypted bytes, encoded as base-64.</returns>
		public string Encrypt(string text)
		{
			using (Aes aes = CreateAes())
			{
				aes.GenerateIV();
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(bytes, 0, bytes.Length)).ToArray());
				}
			}
		}

		/// <summary>
		/// Decrypts the text.
		/// </summary>
		/// <param name="encryptedText">The vector and the encrypted bytes, encoded as base-64.</param>
		/// <returns>The plain text.</returns>
		public string Decrypt(string encryptedText)
		{
			using (Aes aes = CreateAes())
			{
				byte[] bytes = Convert.FromBase64String(encryptedText);
				aes.IV = bytes.Take(16).ToArray();
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
					return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 16, bytes.Length - 16));
			}
		}

		private Aes CreateAes()
		{
			Aes aes = Aes.Create();
			aes.Key = Convert.FromBase64String(Key);
			aes.IV = Convert.FromBase64String(Vector);
			return aes;
		}
	}
}
