/* Stand-in for the game's native plug-in native2 (AssetsBundleHelper): function6002 gives the SHA1 of a file as 40
   lower-case hex digits ("" when the file cannot be read). The caller frees the string (the runtime frees a returned
   string with free). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ROL(v, n) (((v) << (n)) | ((v) >> (32 - (n))))

static void sha1_block(uint32_t h[5], const unsigned char *p)
{
	uint32_t w[80], a = h[0], b = h[1], c = h[2], d = h[3], e = h[4], f, k, t;
	int i;
	for (i = 0; i < 16; i++)
		w[i] = (uint32_t)p[4 * i] << 24 | (uint32_t)p[4 * i + 1] << 16 | (uint32_t)p[4 * i + 2] << 8 | p[4 * i + 3];
	for (; i < 80; i++)
		w[i] = ROL(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
	for (i = 0; i < 80; i++)
	{
		if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
		else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
		else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
		else { f = b ^ c ^ d; k = 0xCA62C1D6; }
		t = ROL(a, 5) + f + e + k + w[i];
		e = d; d = c; c = ROL(b, 30); b = a; a = t;
	}
	h[0] += a; h[1] += b; h[2] += c; h[3] += d; h[4] += e;
}

char *function6002(const char *filePath)
{
	uint32_t h[5] = { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0x10325476, 0xC3D2E1F0 };
	unsigned char block[128];
	uint64_t bits = 0;
	size_t n, pad;
	int i;
	char *hex = malloc(41);
	FILE *file = fopen(filePath, "rb");
	hex[0] = '\0';
	if (file == NULL)
		return hex;
	while ((n = fread(block, 1, 64, file)) == 64)
	{
		sha1_block(h, block);
		bits += 512;
	}
	fclose(file);
	bits += (uint64_t)n * 8;
	block[n] = 0x80;
	pad = n < 56 ? 64 : 128;
	memset(block + n + 1, 0, pad - n - 1);
	for (i = 0; i < 8; i++)
		block[pad - 1 - i] = (unsigned char)(bits >> (8 * i));
	sha1_block(h, block);
	if (pad == 128)
		sha1_block(h, block + 64);
	for (i = 0; i < 5; i++)
		sprintf(hex + 8 * i, "%08x", h[i]);
	return hex;
}
