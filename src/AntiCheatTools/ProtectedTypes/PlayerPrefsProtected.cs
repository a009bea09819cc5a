using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AntiCheatTools.Utils;
namespace AntiCheatTools.ProtectedTypes
{
	/// <summary> 
	/// PlayerPrefs which constructs values to strings, hashes the keys using secure hashing algorithm and it also secures the values as an array of bytes for obstructing hackers even more.
	/// The PlayerPrefsProtected also protects the preferences files by applying checksum tests to see even when the files are touched manually outside the Unity engine, it will be notified at run-time.
	/// If there is a forgery detected, PlayerPrefsProtected will ignore it and will return the default value of that type.
	/// </summary>
	public static class PlayerPrefsProtected
	{
		/// <summary>
		/// Determines the security method used by the class.
		/// </summary>
		public enum SecurityType
		{
			/// <summary>
			/// This is the default security type. 
			/// Internal security method constructs key/valut pair values as string, converts them to array of bytes, secures them via simple XOR encryption algorithm using a predefined key (see PlayerPrefsProtected.KEYS).
			/// External security method applies salted hash test in which the salt value is being unique to the device that app is running on. If the preference file is loaded on a different device, class denies recognition of preferences and returns the default values of requested types.
			/// </summary>
			InternalAndExternal,
			/// <summary>
			/// With this security type, the values are only being protected via only the internal security method described above.
			/// </summary>
			InternalOnly,
			/// <summary>
			/// Simple hash checksum test will be applied in this mode. The difference externally is that the files which has been stored with this security method type, can be used on a different device.
			/// </summary>
			ExternalOnly
		}
		
		/// <summary>
		/// Used to encrypt bytes of values.
		/// </summary>
		private static readonly byte[] KEYS = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14 };
		/// <summary>
		/// The current security method type of the class which will be used at next value modification.
		/// </summary>
		public static SecurityType sCurrentSecurityType = SecurityType.InternalAndExternal;
		/// <summary>
		/// Current hash type of the class which will be used at next value modification. Different value contents might produce different results on the benchmark table.
		/// </summary>
		public static HashType sCurrentHashType = HashType.MD5;
		/// <summary>
		/// Enables automatic log/warning reports during value get/set operations.
		/// </summary>
		public static bool sDebugging = true;
		/// <summary>
		/// Used for caching hash values.
		/// </summary>
		private static Dictionary<string, string> sHashTable = new Dictionary<string, string>();
		/// <summary>
		/// SystemInfo.deviceUniqueIdentifier always returns a different device identifier for web-players. That is why running this class on web-player is astonishing.
		/// Using SecurityType.ExternalOnly guarantees that the saved values can be reloaded on any device without messing security.
		/// </summary>
		private static string sDeviceID = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
		/// <summary>
		/// Used to store bytes of deviceID.
		/// </summary>
		private static byte[] sDeviceIDBytes = null;
		
		/// <summary>
		/// Destroys all preference (including values and keys, not only modifies them) which exists in the PlayerPrefs.
		/// </summary>
		public static void DeleteAll ()
		{
			// This removes every entry in PlayerPrefs, including entries never written through
			// this class.
			PlayerPrefs.DeleteAll();
			// The cached key hashes hold no stored data. Clearing them only means each key is
			// hashed again on next use.
			sHashTable.Clear();
		}
		/// <summary>
		/// Stores all modified preferences next to the next execution of the app. Unity Editor does not store them once the app is shut off.
		/// </summary>
		public static void Save ()
		{
			LogManager.Log (LogChannel.Report, "[PlayerPref] Saving");
			PlayerPrefs.Save();
		}
		/// <summary>
		/// Removes key/value pair from the preferences files which is associated with the given key parameter.
		/// </summary>
		/// <param name="key"> Key of the pair which belongs to the value. </param>
		public static void DeleteKey (string key)
		{
			// PlayerPrefs holds only the hashed key, while the cache is keyed by the plain key, so
			// each one is removed with its own form.
			PlayerPrefs.DeleteKey(GetHashedKey((stringProtected)key));
			sHashTable.Remove(key);
		}
		#region HasKey
		
		/// <summary>
		/// Determines whether the player preferences contain a key/value pair with given key.
		/// </summary>
		/// <param name="key"> Key of the pair which would be checked. </param>
		public static bool HasKey (string key)
		{
			// This looks for the hashed form. A plain entry written directly through PlayerPrefs
			// under the same name is not found.
			return PlayerPrefs.HasKey(GetHashedKey((stringProtected)key));
		}
		#endregion HasKey
		#region GetBool / SetBool
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns false as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static bool GetBool (string key)
		{
			return GetBool(key, false);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <returns> bool </returns>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static bool GetBool (string key, bool defaultValue)
		{
			// Every typed getter follows the same order. First, a missing hashed key gives the
			// default. Then a value that fails to decode, fails the device check or fails the hash
			// check also gives the default.
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					// This checks the plain, unhashed key, to warn about a value stored with
					// PlayerPrefs rather than through this class.
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a bool of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// A first byte of 234 reads as true. Any other byte, including the 159 written for
			// false, reads as false. An empty payload, which only SetByteArray can write, makes
			// this index throw.
			return decryptedBytes[0] == 234;
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetBool (string key, bool value)
		{
			// A one-byte payload. GetBool reads only the first byte.
			byte[] bytes = new byte[] {(byte)(value == true ? 234 : 159)};
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(bytes));
		}
		#endregion GetBool / SetBool
		#region GetChar / SetChar
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns '\0' as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static char GetChar (string key)
		{
			return GetChar(key, '\0');
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static char GetChar (string key, char defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a char of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 2 bytes. A payload written by another setter passes the hash
			// check, but if it is shorter, BitConverter throws instead of returning the default.
			return BitConverter.ToChar(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetChar (string key, char value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetChar / SetChar
		#region GetString / SetString
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns String.Empty as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static string GetString (string key)
		{
			return GetString(key, string.Empty);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static string GetString (string key, string defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a string of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This must use the same UTF-16 encoding as SetString, or stored strings decode into
			// different characters.
			return Encoding.Unicode.GetString(decryptedBytes);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetString (string key, string value)
		{
			// An empty string stores zero value bytes and reads back as an empty string. A null
			// value makes GetBytes throw.
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(Encoding.Unicode.GetBytes(value)));
		}
		#endregion GetString / SetString
		#region GetSByteArray / SetSByteArray
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns null as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static sbyte[] GetSByteArray (string key)
		{
			return GetSByteArray(key, null);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static sbyte[] GetSByteArray (string key, sbyte[] defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a sbyte[] of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			var _bytes = GetDecryptedBytes(PlayerPrefs.GetString (GetHashedKey((stringProtected)key)));
			if (_bytes == null)
				return defaultValue;
			// Each byte is reinterpreted, not range-checked, so 255 reads back as -1.
			return Enumerable.Range(0, _bytes.Length).Select(x => (sbyte)_bytes[x]).ToArray();
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetSByteArray (string key, sbyte[] value)
		{
			// value must not be null. Each sbyte is stored as its raw bit pattern, so -1 is stored
			// as 255.
			PlayerPrefs.SetString (GetHashedKey((stringProtected)key), GetEncryptedByteString(Enumerable.Range(0, value.Length).Select(x => (byte)value[x]).ToArray()));
		}
		#endregion GetSByte / SetSByte
		#region GetShort / SetShort
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static short GetShort (string key)
		{
			return GetShort(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <returns> short </returns>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static short GetShort (string key, short defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a short of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 2 bytes. A shorter payload from another setter passes the hash
			// check, but ToInt16 then throws.
			return BitConverter.ToInt16(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetShort (string key, short value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetShort / SetShort
		#region GetInt / SetInt
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value. 
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static int GetInt (string key)
		{
			return GetInt(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue. 
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static int GetInt (string key, int defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a int of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 4 bytes. A bool or char payload under this key passes the hash
			// check, but ToInt32 then throws.
			return BitConverter.ToInt32(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetInt (string key, int value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetInt / SetInt
		#region GetLong / SetLong
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static long GetLong (string key)
		{
			return GetLong(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static long GetLong (string key, long defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a long of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 8 bytes. BitConverter throws on a shorter payload.
			return BitConverter.ToInt64(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetLong (string key, long value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetLong / SetLong
		#region GetByteArray / SetByteArray
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns null as a default value. 
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static byte[] GetByteArray (string key)
		{
			return GetByteArray(key, null);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue. 
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static byte[] GetByteArray (string key, byte[] defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a byte[] of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			return GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetByteArray (string key, byte[] value)
		{
			// The clone protects the caller's array from the in-place XOR in
			// GetEncryptedByteString. A null value throws here.
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString((byte[])value.Clone()));
		}
		#endregion GetByteArray / SetByteArray
		#region GetUShort / SetUShort
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static UInt16 GetUShort (string key)
		{
			return GetUShort(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static UInt16 GetUShort (string key, UInt16 defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a ushort of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 2 bytes.
			return BitConverter.ToUInt16(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetUShort (string key, UInt16 value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetUShort / SetUShort
		#region GetUInt / SetUInt
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static UInt32 GetUInt (string key)
		{
			return GetUInt(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static UInt32 GetUInt (string key, UInt32 defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a uint of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 4 bytes.
			return BitConverter.ToUInt32(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetUInt (string key, UInt32 value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetUInt / SetUInt
		#region GetULong / SetULong
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static UInt64 GetULong (string key)
		{
			return GetULong(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static UInt64 GetULong (string key, UInt64 defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a ulong of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 8 bytes.
			return BitConverter.ToUInt64(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetULong (string key, UInt64 value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetULong / SetULong
		#region GetFloat / SetFloat
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static float GetFloat (string key)
		{
			return GetFloat(key, 0.0F);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static float GetFloat (string key, float defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a float of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 4 bytes. The float's bits are kept exactly, so NaN and negative
			// zero survive the round trip.
			return BitConverter.ToSingle(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetFloat (string key, float value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetFloat / SetFloat
		#region GetDouble / SetDouble
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static double GetDouble (string key)
		{
			return GetDouble(key, 0.0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static double GetDouble (string key, double defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a double of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs at least 8 bytes.
			return BitConverter.ToDouble(decryptedBytes, 0);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetDouble (string key, double value)
		{
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(BitConverter.GetBytes(value)));
		}
		#endregion GetDouble / SetDouble
		#region GetDecimal / SetDecimal
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns 0 as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static decimal GetDecimal (string key)
		{
			return GetDecimal(key, 0);
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static decimal GetDecimal (string key, decimal defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a decimal of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This reads four ints at offsets 0, 4, 8 and 12, so the payload must be 16 bytes in
			// the order SetDecimal wrote them. The decimal constructor throws if the flags int is
			// not a valid decimal flags value.
			int[] bits = new int[4];
			for (int i=0; i<4; i++)
			{
				bits[i] = BitConverter.ToInt32(decryptedBytes, i * 4); //Convert 4 bytes to one int32.
			}
			return new decimal(bits);
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetDecimal (string key, decimal value)
		{
			// GetBits returns the low, middle and high 32 bits and then the flags. For example,
			// 1.5m gives { 15, 0, 0, 65536 }, with the scale of 1 in bits 16 to 23 of the flags.
			int[] bits = decimal.GetBits(value);
			List<byte> bytes = new List<byte>(4 * 4);
			for (int i=0; i<4; i++)
			{
				bytes.AddRange(BitConverter.GetBytes(bits[i]));
			}
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(bytes.ToArray()));
		}
		#endregion GetDecimal / SetDecimal
		#region GetVector2 / SetVector2
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns a zero vector as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static Vector2 GetVector2 (string key)
		{
			return GetVector2(key, default(Vector2));
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static Vector2 GetVector2 (string key, Vector2 defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a Vector2 of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs 8 bytes: x at offset 0 and y at offset 4, in the order SetVector2 writes
			// them.
			return new Vector2(BitConverter.ToSingle(decryptedBytes,  0),
			                   BitConverter.ToSingle(decryptedBytes, 4));
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetVector2 (string key, Vector2 value)
		{
			List<byte> input = new List<byte>();
			// The components are appended as x, then y, and each float takes 4 bytes. The getter
			// reads them back at fixed offsets, so this order must not change.
			input.AddRange(BitConverter.GetBytes(value.x));
			input.AddRange(BitConverter.GetBytes(value.y));
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(input.ToArray()));
		}
		#endregion GetVector2 / SetVector2
		#region GetVector3 / SetVector3
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns a zero vector as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static Vector3 GetVector3 (string key)
		{
			return GetVector3(key, default(Vector3));
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static Vector3 GetVector3 (string key, Vector3 defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a Vector3 of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs 12 bytes: x, y and z at offsets 0, 4 and 8.
			return new Vector3(BitConverter.ToSingle(decryptedBytes,	0),
			                   BitConverter.ToSingle(decryptedBytes,	4),
			                   BitConverter.ToSingle(decryptedBytes,	8));
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetVector3 (string key, Vector3 value)
		{
			List<byte> input = new List<byte>();
			// The order x, y, z matches the offsets 0, 4 and 8 used by GetVector3.
			input.AddRange(BitConverter.GetBytes(value.x));
			input.AddRange(BitConverter.GetBytes(value.y));
			input.AddRange(BitConverter.GetBytes(value.z));
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(input.ToArray()));
		}
		#endregion GetVector3 / SetVector3
		#region GetVector4 / SetVector4
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns a zero vector as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static Vector4 GetVector4 (string key)
		{
			return GetVector4(key, default(Vector4));
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static Vector4 GetVector4 (string key, Vector4 defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a Vector4 of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// This needs 16 bytes: x, y, z and w at offsets 0, 4, 8 and 12.
			return new Vector4(BitConverter.ToSingle(decryptedBytes,  0),
			                   BitConverter.ToSingle(decryptedBytes,  4),
			                   BitConverter.ToSingle(decryptedBytes,  8),
			                   BitConverter.ToSingle(decryptedBytes, 12));
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetVector4 (string key, Vector4 value)
		{
			List<byte> input = new List<byte>();
			// The order x, y, z, w matches the offsets in GetVector4.
			input.AddRange(BitConverter.GetBytes(value.x));
			input.AddRange(BitConverter.GetBytes(value.y));
			input.AddRange(BitConverter.GetBytes(value.z));
			input.AddRange(BitConverter.GetBytes(value.w));
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(input.ToArray()));
		}
		#endregion GetVector4 / SetVector4
		#region GetQuaternion / SetQuaternion
		
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns default(Quaternion) as a default value.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		public static Quaternion GetQuaternion (string key)
		{
			return GetQuaternion(key, default(Quaternion));
		}
		/// <summary>
		/// Returns value of a key, if HasKey(key), otherwise returns defaultValue.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="defaultValue"> Default value which is assigned to a variable when the preferences file is corrupt or it is nowhere to be found. </param>
		public static Quaternion GetQuaternion (string key, Quaternion defaultValue)
		{
			if (HasKey(key) == false)
			{
				if (sDebugging == true)
				{
					if (PlayerPrefs.HasKey(key) == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: You try to gain a Quaternion of a key which only exists in Unity3D's PlayerPrefs. Use PlayerPrefs instead!");
					}
				}
				return defaultValue;
			}
			byte[] decryptedBytes = GetDecryptedBytes(PlayerPrefs.GetString(GetHashedKey((stringProtected)key)));
			if (decryptedBytes == null)
				return defaultValue;
			// The components are read as x, y, z, w at offsets 0, 4, 8 and 12. The result is not
			// normalized.
			return new Quaternion(BitConverter.ToSingle(decryptedBytes,  0),
			                      BitConverter.ToSingle(decryptedBytes,  4),
			                      BitConverter.ToSingle(decryptedBytes,  8),
			                      BitConverter.ToSingle(decryptedBytes, 12));
		}
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key"> Target key of the value. </param>
		/// <param name="value"> New value which will be stored to the key with the process of encryption. </param>
		public static void SetQuaternion (string key, Quaternion value)
		{
			List<byte> input = new List<byte>();
			// The order x, y, z, w matches the offsets in GetQuaternion. The components are stored
			// as given, without normalizing.
			input.AddRange(BitConverter.GetBytes(value.x));
			input.AddRange(BitConverter.GetBytes(value.y));
			input.AddRange(BitConverter.GetBytes(value.z));
			input.AddRange(BitConverter.GetBytes(value.w));
			PlayerPrefs.SetString(GetHashedKey((stringProtected)key), GetEncryptedByteString(input.ToArray()));
		}
		#endregion GetQuaternion / SetQuaternion
		
		/// <summary>
		/// Constructs the byte array as a string value
		/// </summary>
		/// <param name="input">Raw bytes.</param>
		private static string GetEncryptedByteString (byte[] input)
		{
			//Determine whether the external security method will be taken under process.
			bool determineExternalSecurity = sCurrentSecurityType != SecurityType.ExternalOnly;
			// The value bytes are hashed here, before the XOR loop below changes them in place, so
			// the stored hash is always of the plain bytes. GetDecryptedBytes undoes the XOR first
			// and then checks the hash, so the two steps must keep this order.
			int inputLength = input.Length;
			int keyLength = KEYS.Length;
			byte[] hashBytes = Utils.Hash.GetHashBytes(input, sCurrentHashType);
			byte hashLength = (byte)hashBytes.Length;
			
			for (int i=0; i<inputLength; i++)
			{
				// This changes the caller's array. Every setter passes a freshly built array, and
				// SetByteArray passes a clone so the caller's data is left untouched. Index 20
				// wraps back to KEYS[0], because 20 % 20 = 0 for the 20-byte key.
				input[i] ^= KEYS[i % keyLength];
			}
			byte[] combinedBytes;
			// Every type except ExternalOnly takes this branch, so InternalOnly values also carry
			// the device bytes and are checked against the device on read. The XOR above is
			// applied in all three modes.
			if (determineExternalSecurity == true)
			{
				//[<valueBytes> <hashBytes> <deviceBytes> <deviceBytesLength> <hashBytesLength> <sCurrentSecurityType>]
				byte deviceLength = (byte)GetDeviceBytes.Length;
				// Each length is stored in a single byte, so the hash and the device bytes must
				// each be at most 255 bytes long. For example, a 4-byte int with a 16-byte hash
				// and 20 device bytes gives 4 + 16 + 20 + 3 = 43 bytes.
				combinedBytes = new byte[inputLength + hashLength + deviceLength + 3];
				for (int i=0; i<deviceLength; i++)
				{
					combinedBytes[inputLength + hashLength + i] = GetDeviceBytes[i];
				}
				// The device length sits just before the hash length and the type byte, which are
				// written at the end of this method for both layouts.
				combinedBytes[combinedBytes.Length - 3] = deviceLength;
			}
			else
			{
				//[<valueBytes> <hashBytes> <hashBytesLength> <sCurrentSecurityType>]
				combinedBytes = new byte[inputLength + hashLength + 2];
			}
			for (int i=0; i<inputLength; i++) //Copy content.
			{
				combinedBytes[i] = input[i];
			}
			for (int i=0; i<hashLength; i++)
			{
				combinedBytes[inputLength + i] = hashBytes[i];
			}
			// The last byte records the mode used for this one value. The reader takes the mode
			// from here rather than from sCurrentSecurityType, so a value keeps its mode until it
			// is written again.
			combinedBytes[combinedBytes.Length - 1] = (byte)sCurrentSecurityType;
			combinedBytes[combinedBytes.Length - 2] = hashLength;
			// The result is Base64, so it can be stored with PlayerPrefs.SetString.
			// GetDecryptedBytes reverses this first.
			return Convert.ToBase64String(combinedBytes);
		}
		/// <summary>
		/// Determines the combined key and value pair string bytes are equal after decryption and hash computation.
		/// </summary>
		private static byte[] GetDecryptedBytes (string input)
		{
			byte[] _encrypted;
			try
			{
				// A stored string that is not valid Base64 is treated like any other unreadable
				// value, and the getter returns its default.
				_encrypted = Convert.FromBase64String(input);
			}
			catch (FormatException)
			{
				return null;
			}
			
			int allBytesLength = _encrypted.Length;
			// At least the hash-length byte and the type byte are needed before anything else can
			// be read.
			if (allBytesLength < 2)
				return null;
			// Any trailer byte other than ExternalOnly, including values outside the enum, goes
			// down the device-checking path.
			SecurityType securityType = (SecurityType)_encrypted[allBytesLength - 1];
			int hashLength = _encrypted[allBytesLength - 2];
			
			int originalBytesLength;
			if (securityType != SecurityType.ExternalOnly)
			{
				// The device layout needs a third trailer byte for the device length.
				if (allBytesLength < 3)
					return null;
				var deviceLength = _encrypted[allBytesLength - 3];
				// For example, 43 bytes with a device length of 20 and a hash length of 16 leave
				// 43 - 20 - 16 - 3 = 4 value bytes. Lengths that add up to more than the total
				// give a negative result and are rejected below.
				originalBytesLength = allBytesLength - deviceLength - hashLength - 3; //[original ....... orig | hash ...... hash | device ...... device | devLen | hasLen | secType]
				if (originalBytesLength < 0)
					return null;
				byte[] deviceIDBytes = new byte[deviceLength];
				for (int i=0; i<deviceLength; i++)
				{
					deviceIDBytes[i] = _encrypted[originalBytesLength + hashLength + i];
				}
				// The embedded device bytes are turned back into Base64 and compared as a string
				// with sDeviceID. A value written under another device ID, or before
				// SetCustomDeviceID changed it, reads as null here.
				if (Convert.ToBase64String(deviceIDBytes) != PlayerPrefsProtected.sDeviceID)
				{
					if (PlayerPrefsProtected.sDebugging == true)
					{
						Debug.LogWarning("PlayerPrefsProtected: The associated deviceID is not equal to the one of this device!");
					}
					return null;
				}
			}
			else
			{
				// For example, 22 bytes with a 16-byte hash leave 22 - 16 - 2 = 4 value bytes.
				originalBytesLength = allBytesLength - hashLength - 2; //[original ....... orig | hash ...... hash | hasLen | secType]
				if (originalBytesLength < 0)
					return null;
			}
			byte[] decryptedBytes = new byte[originalBytesLength];
			var keyLength = KEYS.Length;
			// This uses the same index pattern as the write, KEYS[i % 20], so a second XOR gives
			// back the plain bytes.
			for (int i=0; i<originalBytesLength; i++)
			{
				decryptedBytes[i] = (byte)(_encrypted[i] ^ KEYS[i % keyLength]);
			}
			
			// The range cannot run past the array, because the value length plus the hash length
			// never exceeds the total length minus the trailer.
			byte[] _oldHash = Enumerable.Range(originalBytesLength, hashLength).Select(x => _encrypted[x]).ToArray();
			
			// The check uses the hash type that is current now, not one stored with the value,
			// because the stored bytes hold no hash type.
			if (Utils.Hash.VerifyHashBytes(decryptedBytes, _oldHash, sCurrentHashType) == true)
			{
				return decryptedBytes;
			}
			else
			{
				// Here input is the stored Base64 value string, not the preference key, and it is
				// passed on or logged as it is. In every case the caller gets null and falls back
				// to its default.
				if (AntiCheatTools.CheatDetection.CheatDetector.IsDetectingPreferencesForging == true)
				{
					AntiCheatTools.CheatDetection.CheatDetector.DetectPreferencesForging(input);
				}
				else if (sDebugging == true)
				{
					Debug.LogWarning("PlayerPrefsProtected: A value change of the key " + input + " has been spotted!");
				}
				return null;
			}
		}
		/// <summary>
		/// Determines hashed key using Utils.Hash.GetHash.
		/// </summary>
		private static string GetHashedKey (stringProtected key)
		{
			// This relies on the implicit conversion from stringProtected back to a plain string.
			// The cache is keyed by this plain string.
			string plainKey = key;
			// The hash is computed once per plain key, with the hash type that is current at first
			// use. Later changes to sCurrentHashType do not change entries that are already
			// cached.
			if (sHashTable.ContainsKey(plainKey) == false)
			{
				sHashTable.Add(plainKey, Utils.Hash.GetHash(plainKey, sCurrentHashType));
			}
			return sHashTable[plainKey];
		}
		/// <summary>
		/// Exposes sDeviceID as a byte array.
		/// </summary>
		private static byte[] GetDeviceBytes
		{
			get
			{
				// This is decoded lazily on first use. sDeviceID must be valid Base64 at that
				// point, or Convert.FromBase64String throws a FormatException.
				if (sDeviceIDBytes == null)
				{
					sDeviceIDBytes = Convert.FromBase64String(sDeviceID);
				}
				return sDeviceIDBytes;
			}
		}
		/// <summary>
		/// Gives the opportunity to set the associated deviceID manually from outside instead of using SystemInfo.deviceUniqueIdentifier.
		/// </summary>
		/// <param name="newID">New device ID.</param>
		public static void SetCustomDeviceID (string newID)
		{
			// An unchanged ID skips the decode. A new ID must be valid Base64, because it is
			// decoded right away for writes and compared as a string on reads.
			if (sDeviceID != newID)
			{
				// From now on, values stored with the old device bytes fail the device check and
				// read back as their defaults.
				sDeviceID = newID;
				sDeviceIDBytes = Convert.FromBase64String(newID);
			}
		}
	}
}
