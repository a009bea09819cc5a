/*
 * Picks the digest used by Hash; SHA512 also covers unknown values.
 */
namespace AntiCheatTools.Utils
{
	public enum HashType
	{
		MD5,
		SHA1,
		SHA256,
		SHA384,
		SHA512
	}
}
