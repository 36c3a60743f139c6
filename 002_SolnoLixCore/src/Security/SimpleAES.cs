using System;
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
		/// Gets the initialization vector, encoded as base-64.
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
		/// Encrypts the text.
		/// </summary>
		/// <param name="text">The plain text.</param>
		/// <returns>The encrypted bytes, encoded as base-64.</returns>
		public string Encrypt(string text)
		{
			using (Aes aes = CreateAes())
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		/// <summary>
		/// Decrypts the text.
		/// </summary>
		/// <param name="encryptedText">The encrypted bytes, encoded as base-64.</param>
		/// <returns>The plain text.</returns>
		public string Decrypt(string encryptedText)
		{
			using (Aes aes = CreateAes())
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] bytes = Convert.FromBase64String(encryptedText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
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
