using System;
using System.Collections.Generic;
using System.Text;
using Crypto = System.Security.Cryptography;

public static class RSA
{
	private const string SERVER_PUBLIC_KEY = @"-----BEGIN PUBLIC KEY-----
MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAwVVUaAxedcLIoy81NRvT
DQ+RFsnUwRfEYdBDvkAtYtn8UraocgIbhvKokSQtk4EUJSgMRZbHqjZar/eVCWhW
0M8vZXGNfV9+iPfhddrri5VR/+inMV31siWqo8NvHfrYQIBzCf59vraWXW8P5rPZ
vpdthG2V9KgVIgl0vLXFukmPClrLkuIOEn465njic0bQnsWGGOnSx7ipBVjfoe+d
WtsGDISlRTIFMTNyHm4+qSy7re2urw0+QyNg15y67flNjC/8saNanzlySYm+zIto
V/A+UcSAOAHPemNEP1PNUsv6ZGLz1H3lwzwb0NRzR+W9/AgVnqopEAoiL4LyKlx7
sQIDAQAB
-----END PUBLIC KEY-----";

	private const string CLIENT_PRIVATE_KEY = @"-----BEGIN PRIVATE KEY-----
MIIEvQIBADANBgkqhkiG9w0BAQEFAASCBKcwggSjAgEAAoIBAQDqCke38naqhfTy
E7y/kaLtqASQoMhLjEXMT3pwLl6RzDer3Z5uEXIRmMX99dAM/Mcnb2/Tu/j7VYsB
aH7DeDoDemLfD8dBgFPYYmRnTEQ88R6OOulmmISM57CkCbRjG+T0HU5Elyfa3sz1
LkYnJqOPTJFzSh49jMlPhREMLvA/IWzPhTWlH0A0P6Iesn4pTFHDfRoxQ4M56HPv
CivfrUn8UN8YdINpSnqLtN2b9u0eQJfQes6cEOZ8sh2ZsNQb9Q8nSGM4FAqLV+Gt
wKmUOFVnKripg0Zys2b5pZkk3aC8JytFF4DVOfYXNf4Bo/ZGHvgHoG7az87t2dX1
eK7pgMDjAgMBAAECggEACZ2xqGK+8kpnAi4dte5u7uLVrlMBbFpdPF9bnO02PBTB
P604ZxGgJTJfmDBg8UVg+x7Q4CRgUTtR1KeyCjpGy1zuqQmYNh5UZeANDgjndEfX
6bIfZAbBE3dOsD66+agQv3LzFimE5h7XY4+GKzsQwsCpVmN37lPDPJAvg9eicoWB
8IPiaxplNOK5g7Eq6hZLbakS+NH2LYycIFFwatDRqPl4XtLtJHUBIFm8ZBH+HiFY
uFV9wJGG30s6VXUopTPkY1xeI/c8xwMmLuFwWOanvXMG1ymJyVTIoA20KiEE+6Ck
EDEtafGqfZ6+GUP+zbONEyeTfODa3PNU/9GtUukwUQKBgQD5HdPUCzcufueOUK6W
79YRdYL1xPaTyAMFm2jSFPeLnI15nCbJVmVEU5tWhyEe5sUuk/Sq6kI02/3X9+GC
EBJoRC4OXG9ElEzOav1cO+9pxoJ4CGlgRzJlH9FYU9bReroIBjT/d7Zbkb+9jbCV
Al03SW0ei/r715m+xUQibTcU+QKBgQDwgc6n7ZLNLQuhDgPRgqkbKcLw1iX/O4Wh
QENyBj4uHbsJwSXXQF3C2aqMtYKStDZZY88h6OGqjiDrbPiju5EenLuGW8OPYkbz
nN9Frf+LvrVYQcbI0aJsExy+pw4zcKUHPh1rTBTN3B4exQ0cTIKsiMo512qSrJgM
yLQNk8anuwKBgGML+fH/95Oz/0r1R0VZ3Goap9Qh2MwPJSxwiu+kSHwo5ZMpg75f
bGoLN+LiXUfVBycqyoe+Fk6//SCGPRIiY78zBIDPPaotsJANt+iZJ+qNc8hXx9Xw
2NeeG/UbeHjXa+nO1fmQ1l94Bp1OHZxRUVCvEASqMUM6iLVx51IszE65AoGAGH3/
n5ZQBtj5gDM/LEzUD9IW6hPE1tMm7p7uv2PnXSbl7z5eLid95OPpvF6Xp3z2s++4
HknrAUVsEM2OHI5zXtyzNCGQLr/hXdmx2xS3G3IWYaCBL945XiwsFzZH+fEUvUIU
GOMskzJBVvzWMvWPsSZVAcLwNXOiIFsoCuHrrxUCgYEA9cg2ueJNpwrGHWYGAWPU
gMWMPacPFzgFy9wsDp3OHoU0JloN2lpnUGHXpDZPDx0LX1m6ufQe2Zq3l/H1l7gy
bT6xwikI/LNj5zfdjMtCRkEY68hxFGNOicMeuhhOSj99WIofbDbS1Md+ilEPCzUR
Ul4rZ2VYuezd0cpGefAQMB0=
-----END PRIVATE KEY-----";

	private static Crypto.RSA _serverKey;
	private static Crypto.RSA _clientKey;

	private static Crypto.RSA LoadKey(string pem)
	{
		Crypto.RSA key = Crypto.RSA.Create();
		key.ImportFromPem(pem);
		return key;
	}

	public static byte[] Encrypt(string text)
	{
		if (_serverKey == null)
			_serverKey = LoadKey(SERVER_PUBLIC_KEY);
		byte[] data = Encoding.UTF8.GetBytes(text);
		int block = _serverKey.KeySize / 8 - 42;
		List<byte> result = new List<byte>();
		for (int i = 0; i < data.Length; i += block)
			result.AddRange(_serverKey.Encrypt(new ArraySegment<byte>(data, i, Math.Min(block, data.Length - i)).ToArray(), Crypto.RSAEncryptionPadding.OaepSHA1));
		return result.ToArray();
	}

	// null: a plain-text reply, which the caller keeps
	public static string Decrypt(byte[] data)
	{
		if (_clientKey == null)
			_clientKey = LoadKey(CLIENT_PRIVATE_KEY);
		int block = _clientKey.KeySize / 8;
		if (data.Length == 0 || data.Length % block != 0)
			return null;
		try
		{
			List<byte> result = new List<byte>();
			for (int i = 0; i < data.Length; i += block)
				result.AddRange(_clientKey.Decrypt(new ArraySegment<byte>(data, i, block).ToArray(), Crypto.RSAEncryptionPadding.OaepSHA1));
			return Encoding.UTF8.GetString(result.ToArray());
		}
		catch (Crypto.CryptographicException)
		{
			if (data[0] == '{')
				return null;
			throw;
		}
	}
}
