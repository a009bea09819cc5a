/*
 * Hashes bytes, or UTF-8 strings, with an algorithm picked by HashType; SHA-512 is the fallback
 * for any value without its own case. GetHash renders the digest as lowercase hex without
 * separators. VerifyHashBytes recomputes the digest and compares it byte by byte.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace AntiCheatTools.Utils
{
	public static class Hash
	{
		public static byte[] GetHashBytes(byte[] input, HashType hashType)
		{
			switch (hashType)
			{
			case HashType.MD5: return MD5.Create().ComputeHash(input);
			case HashType.SHA1: return SHA1.Create().ComputeHash(input);
			case HashType.SHA256: return SHA256.Create().ComputeHash(input);
			case HashType.SHA384: return SHA384.Create().ComputeHash(input);
			default: return SHA512.Create().ComputeHash(input);
			}
		}

		public static bool VerifyHashBytes(byte[] input, byte[] hash, HashType hashType)
		{
			return GetHashBytes(input, hashType).SequenceEqual(hash);
		}

		public static string GetHash(string input, HashType hashType)
		{
			return BitConverter.ToString(GetHashBytes(Encoding.UTF8.GetBytes(input), hashType)).Replace("-", string.Empty).ToLowerInvariant();
		}
	}
}
