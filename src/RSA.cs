/*
 * Encrypts outgoing text with the embedded server public key and decrypts incoming bytes with the
 * embedded client private key, using RSA with OAEP padding chunk by chunk. Each key is parsed from
 * its XML form on first use and then reused through a static field. Encrypt splits the UTF-8 bytes
 * into pieces small enough for one OAEP block and joins the ciphertexts. Decrypt expects whole
 * key-sized blocks and joins their plaintexts before decoding them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Crypto = System.Security.Cryptography;

public static class RSA
{
	private const string SERVER_PUBLIC_KEY = @"<RSAKeyValue><Modulus>
wVVUaAxedcLIoy81NRvTDQ+RFsnUwRfEYdBDvkAtYtn8UraocgIbhvKokSQtk4EU
JSgMRZbHqjZar/eVCWhW0M8vZXGNfV9+iPfhddrri5VR/+inMV31siWqo8NvHfrY
QIBzCf59vraWXW8P5rPZvpdthG2V9KgVIgl0vLXFukmPClrLkuIOEn465njic0bQ
nsWGGOnSx7ipBVjfoe+dWtsGDISlRTIFMTNyHm4+qSy7re2urw0+QyNg15y67flN
jC/8saNanzlySYm+zItoV/A+UcSAOAHPemNEP1PNUsv6ZGLz1H3lwzwb0NRzR+W9
/AgVnqopEAoiL4LyKlx7sQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

	private const string CLIENT_PRIVATE_KEY = @"<RSAKeyValue><Modulus>
6gpHt/J2qoX08hO8v5Gi7agEkKDIS4xFzE96cC5ekcw3q92ebhFyEZjF/fXQDPzH
J29v07v4+1WLAWh+w3g6A3pi3w/HQYBT2GJkZ0xEPPEejjrpZpiEjOewpAm0Yxvk
9B1ORJcn2t7M9S5GJyajj0yRc0oePYzJT4URDC7wPyFsz4U1pR9AND+iHrJ+KUxR
w30aMUODOehz7wor361J/FDfGHSDaUp6i7Tdm/btHkCX0HrOnBDmfLIdmbDUG/UP
J0hjOBQKi1fhrcCplDhVZyq4qYNGcrNm+aWZJN2gvCcrRReA1Tn2FzX+AaP2Rh74
B6Bu2s/O7dnV9Xiu6YDA4w==</Modulus><Exponent>AQAB</Exponent><P>
+R3T1As3Ln7njlCulu/WEXWC9cT2k8gDBZto0hT3i5yNeZwmyVZlRFObVochHubF
LpP0qupCNNv91/fhghASaEQuDlxvRJRMzmr9XDvvacaCeAhpYEcyZR/RWFPW0Xq6
CAY0/3e2W5G/vY2wlQJdN0ltHov6+9eZvsVEIm03FPk=</P><Q>
8IHOp+2SzS0LoQ4D0YKpGynC8NYl/zuFoUBDcgY+Lh27CcEl10BdwtmqjLWCkrQ2
WWPPIejhqo4g62z4o7uRHpy7hlvDj2JG85zfRa3/i761WEHGyNGibBMcvqcOM3Cl
Bz4da0wUzdweHsUNHEyCrIjKOddqkqyYDMi0DZPGp7s=</Q><DP>
Ywv58f/3k7P/SvVHRVncahqn1CHYzA8lLHCK76RIfCjlkymDvl9sags34uJdR9UH
JyrKh74WTr/9IIY9EiJjvzMEgM89qi2wkA236Jkn6o1zyFfH1fDY154b9Rt4eNdr
6c7V+ZDWX3gGnU4dnFFRUK8QBKoxQzqItXHnUizMTrk=</DP><DQ>
GH3/n5ZQBtj5gDM/LEzUD9IW6hPE1tMm7p7uv2PnXSbl7z5eLid95OPpvF6Xp3z2
s++4HknrAUVsEM2OHI5zXtyzNCGQLr/hXdmx2xS3G3IWYaCBL945XiwsFzZH+fEU
vUIUGOMskzJBVvzWMvWPsSZVAcLwNXOiIFsoCuHrrxU=</DQ><InverseQ>
9cg2ueJNpwrGHWYGAWPUgMWMPacPFzgFy9wsDp3OHoU0JloN2lpnUGHXpDZPDx0L
X1m6ufQe2Zq3l/H1l7gybT6xwikI/LNj5zfdjMtCRkEY68hxFGNOicMeuhhOSj99
WIofbDbS1Md+ilEPCzURUl4rZ2VYuezd0cpGefAQMB0=</InverseQ><D>
CZ2xqGK+8kpnAi4dte5u7uLVrlMBbFpdPF9bnO02PBTBP604ZxGgJTJfmDBg8UVg
+x7Q4CRgUTtR1KeyCjpGy1zuqQmYNh5UZeANDgjndEfX6bIfZAbBE3dOsD66+agQ
v3LzFimE5h7XY4+GKzsQwsCpVmN37lPDPJAvg9eicoWB8IPiaxplNOK5g7Eq6hZL
bakS+NH2LYycIFFwatDRqPl4XtLtJHUBIFm8ZBH+HiFYuFV9wJGG30s6VXUopTPk
Y1xeI/c8xwMmLuFwWOanvXMG1ymJyVTIoA20KiEE+6CkEDEtafGqfZ6+GUP+zbON
EyeTfODa3PNU/9GtUukwUQ==</D></RSAKeyValue>";

	/// <summary>
	/// Created lazily on the first Encrypt or Decrypt call, then reused.
	/// </summary>
	private static Crypto.RSACryptoServiceProvider _serverKey;
	private static Crypto.RSACryptoServiceProvider _clientKey;

	private static Crypto.RSACryptoServiceProvider LoadKey(string xml)
	{
		Crypto.RSACryptoServiceProvider key = new Crypto.RSACryptoServiceProvider();
		key.FromXmlString(xml);
		return key;
	}

	/// <summary>
	/// Copies count bytes starting at offset into a new array, because the provider's Encrypt and
	/// Decrypt take whole arrays.
	/// </summary>
	private static byte[] _Block(byte[] data, int offset, int count)
	{
		byte[] block = new byte[count];
		Buffer.BlockCopy(data, offset, block, 0, count);
		return block;
	}

	public static byte[] Encrypt(string text)
	{
		if (_serverKey == null)
			_serverKey = LoadKey(SERVER_PUBLIC_KEY);
		byte[] data = Encoding.UTF8.GetBytes(text);
		// OAEP with SHA-1 costs 42 bytes of padding per block. With a 2048-bit key each chunk
		// holds 256 − 42 = 214 bytes, so 500 bytes of text become chunks of 214, 214 and 72,
		// giving three 256-byte ciphertext blocks. Empty text yields an empty array.
		int block = _serverKey.KeySize / 8 - 42;
		List<byte> result = new List<byte>();
		for (int i = 0; i < data.Length; i += block)
			result.AddRange(_serverKey.Encrypt(_Block(data, i, Math.Min(block, data.Length - i)), true));
		return result.ToArray();
	}

	// null: a plain-text reply, which the caller keeps
	public static string Decrypt(byte[] data)
	{
		if (_clientKey == null)
			_clientKey = LoadKey(CLIENT_PRIVATE_KEY);
		// Every ciphertext block is exactly KeySize/8 bytes long, so any other total length cannot
		// be a run of blocks and is treated as unencrypted.
		int block = _clientKey.KeySize / 8;
		if (data.Length == 0 || data.Length % block != 0)
			return null;
		try
		{
			List<byte> result = new List<byte>();
			for (int i = 0; i < data.Length; i += block)
				result.AddRange(_clientKey.Decrypt(_Block(data, i, block), true));
			return Encoding.UTF8.GetString(result.ToArray());
		}
		catch (Crypto.CryptographicException)
		{
			// Data that fails to decrypt but starts with '{' is taken as a plain-text reply and
			// yields null; any other failure is rethrown.
			if (data[0] == '{')
				return null;
			throw;
		}
	}
}
