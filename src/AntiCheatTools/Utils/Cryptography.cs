/*
 * Encrypts and decrypts UTF-8 strings as Base64 with a symmetric cipher picked by
 * CryptographyType. The key and the IV are both cut from the SHA-512 hash of a fixed constant, so
 * a given type always gets the same key and IV. Decrypt therefore reverses only an Encrypt made
 * with the same type.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace AntiCheatTools.Utils
{
	public static class Cryptography
	{
		const string PASSWORD = "AntiCheatTools.Utils.Cryptography";

		public static string Encrypt(string value, CryptographyType cryptographyType)
		{
			using (SymmetricAlgorithm algorithm = Create(cryptographyType))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(value);
				return Convert.ToBase64String(algorithm.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		public static string Decrypt(string value, CryptographyType cryptographyType)
		{
			using (SymmetricAlgorithm algorithm = Create(cryptographyType))
			{
				byte[] bytes = Convert.FromBase64String(value);
				// Malformed Base64 or ciphertext from a different type throws instead of returning
				// text.
				return Encoding.UTF8.GetString(algorithm.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
			}
		}

		static SymmetricAlgorithm Create(CryptographyType cryptographyType)
		{
			SymmetricAlgorithm algorithm;
			switch (cryptographyType)
			{
			case CryptographyType.DES: algorithm = DES.Create(); break;
			case CryptographyType.RC2: algorithm = RC2.Create(); break;
			case CryptographyType.Rijndael: algorithm = Aes.Create(); break;
			// TripleDES serves its own enum value and any value outside the enum.
			default: algorithm = TripleDES.Create(); break;
			}
			byte[] hash = SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(PASSWORD));
			byte[] key = new byte[algorithm.KeySize / 8];
			byte[] iv = new byte[algorithm.BlockSize / 8];
			// The key takes the leading bytes of the 64-byte hash and the IV the trailing ones;
			// for AES's default 256-bit key and 128-bit block, that is the first 32 bytes and the
			// last 16.
			Array.Copy(hash, key, key.Length);
			Array.Copy(hash, hash.Length - iv.Length, iv, 0, iv.Length);
			algorithm.Key = key;
			algorithm.IV = iv;
			return algorithm;
		}
	}
}
