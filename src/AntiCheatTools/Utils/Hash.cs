using System;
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
			case HashType.MD5: return MD5.HashData(input);
			case HashType.SHA1: return SHA1.HashData(input);
			case HashType.SHA256: return SHA256.HashData(input);
			case HashType.SHA384: return SHA384.HashData(input);
			default: return SHA512.HashData(input);
			}
		}

		public static bool VerifyHashBytes(byte[] input, byte[] hash, HashType hashType)
		{
			return GetHashBytes(input, hashType).AsSpan().SequenceEqual(hash);
		}

		public static string GetHash(string input, HashType hashType)
		{
			return Convert.ToHexString(GetHashBytes(Encoding.UTF8.GetBytes(input), hashType)).ToLowerInvariant();
		}
	}
}
