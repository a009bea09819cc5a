/*
 * Selects the cipher Cryptography builds; Rijndael is served by AES.
 */
namespace AntiCheatTools.Utils
{
	public enum CryptographyType
	{
		DES,
		RC2,
		Rijndael,
		TripleDES
	}
}
