/*
 * Encrypts text with AES in CBC mode with PKCS7 padding and returns Base64. The key and IV come
 * from PBKDF2 over the password and salt, with SHA-256 and 1000 rounds. Decrypt reverses these
 * steps, and DecryptLong parses its result. The 48 derived bytes are cached per pair, so the slow
 * derivation runs once per pair: bytes 0-31 form the key and 32-47 the IV. MD5Core returns the
 * lowercase hex MD5 of a string's UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TALNETRO
{
	public static class Encryption
	{
		private const int ITERATIONS = 1000;

		// Derived key (32 bytes) and IV (16 bytes) per password and salt.
		private static Dictionary<string, byte[]> _derived = new Dictionary<string, byte[]>();

		private static Aes CreateAes(string password, string salt)
		{
			byte[] bytes;
			lock (_derived)
			{
				// The newline keeps pairs such as ("ab", "c") and ("a", "bc") from sharing a cache
				// entry.
				string id = password + "\n" + salt;
				if (!_derived.TryGetValue(id, out bytes))
				{
					using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), ITERATIONS, HashAlgorithmName.SHA256))
					{
						bytes = derive.GetBytes(48);
					}
					_derived[id] = bytes;
				}
			}

			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = bytes.Take(32).ToArray();
			aes.IV = bytes.Skip(32).ToArray();
			return aes;
		}

		public static string Encrypt(string password, string salt, string text)
		{
			using (Aes aes = CreateAes(password, salt))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string Decrypt(string password, string salt, string cipher)
		{
			if (string.IsNullOrEmpty(cipher))
			{
				return string.Empty;
			}

			using (Aes aes = CreateAes(password, salt))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] data = Convert.FromBase64String(cipher);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		public static long DecryptLong(string password, string salt, string cipher)
		{
			if (string.IsNullOrEmpty(cipher))
			{
				return 0;
			}
			return long.Parse(Decrypt(password, salt, cipher));
		}
	}
}

public static class MD5Core
{
	public static string GetHashString(string text)
	{
		byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
		StringBuilder sBuilder = new StringBuilder();
		for (int i = 0; i < data.Length; i++)
		{
			// "x2" writes two lowercase hex digits per byte, so the 16-byte hash becomes 32
			// characters.
			sBuilder.Append(data[i].ToString("x2"));
		}
		return sBuilder.ToString();
	}
}
