/*
 * Exposes one fixed string as a static read-only Key property.
 */
using UnityEngine;

using System.Security.Cryptography;

namespace ZentaTix
{
	class Encryption 
	{
		public static string Key { get { return @"ENCRYPTION_KEY_PLACEHOLDER"; } }
	}
}
