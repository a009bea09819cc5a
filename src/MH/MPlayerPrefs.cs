/*
 * A typed wrapper over PlayerPrefs. Ints and floats use native storage, and bools are stored as 1
 * or 0. Every other type is stored as an invariant-culture string and converted back on load. Each
 * save and each delete flushes at once.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace MH
{
	public static class MPlayerPrefs
	{
		public static void SavePref<T>(string key, T value)
		{
			object v = value;
			if (v is int)
				PlayerPrefs.SetInt(key, (int)v);
			else if (v is float)
				PlayerPrefs.SetFloat(key, (float)v);
			else if (v is bool)
				PlayerPrefs.SetInt(key, (bool)v ? 1 : 0);
			else
				PlayerPrefs.SetString(key, Convert.ToString(v, CultureInfo.InvariantCulture));
			PlayerPrefs.Save();
		}

		public static T LoadPref<T>(string key, T defaultValue = default(T))
		{
			// a missing string reads "", as PlayerPrefs.GetString
			if (!PlayerPrefs.HasKey(key))
				return defaultValue == null && typeof(T) == typeof(string) ? (T)(object)string.Empty : defaultValue;
			object v;
			if (typeof(T) == typeof(int))
				v = PlayerPrefs.GetInt(key);
			else if (typeof(T) == typeof(float))
				v = PlayerPrefs.GetFloat(key);
			else if (typeof(T) == typeof(bool))
				v = PlayerPrefs.GetInt(key) != 0;
			else if (typeof(T) == typeof(string))
				v = PlayerPrefs.GetString(key);
			else
				v = Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
			return (T)v;
		}

		public static void DeleteAllPref()
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
	}
}
