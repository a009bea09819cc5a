/*
 * Collection helpers for arrays, lists and dictionaries, plus protected-float conversion, MD5
 * hashing and Roman numerals. Each query helper returns a new array or list and leaves its input
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

// T[] / List<T> / Dictionary overloads, to win over System.Linq's
public static class MHExtension
{
	public static List<T> ToList<T>(this T[] array)
	{
		return new List<T>(array);
	}

	public static List<T> ToList<T>(this List<T> list)
	{
		return new List<T>(list);
	}

	public static T[] ToArray<T>(this T[] array)
	{
		return (T[])array.Clone();
	}

	/// <summary>
	/// An empty list throws ArgumentOutOfRangeException rather than giving a default value.
	/// </summary>
	public static T Last<T>(this List<T> list)
	{
		return list[list.Count - 1];
	}

	public static void ForEach<T>(this T[] array, Action<T> action)
	{
		for (int i = 0; i < array.Length; i++)
			action(array[i]);
	}

	public static void ForEach<T>(this T[] array, Action<T, int> action)
	{
		for (int i = 0; i < array.Length; i++)
			action(array[i], i);
	}

	public static void ForEach<T>(this List<T> list, Action<T, int> action)
	{
		for (int i = 0; i < list.Count; i++)
			action(list[i], i);
	}

	public static void ForEach<K, V>(this Dictionary<K, V> dic, Action<K, V> action)
	{
		// Iterates a snapshot of the pairs, so the action may add or remove entries without
		// breaking the loop.
		foreach (KeyValuePair<K, V> pair in new List<KeyValuePair<K, V>>(dic))
			action(pair.Key, pair.Value);
	}

	public static List<K> KeyToList<K, V>(this Dictionary<K, V> dic)
	{
		return new List<K>(dic.Keys);
	}

	public static List<V> ValueToList<K, V>(this Dictionary<K, V> dic)
	{
		return new List<V>(dic.Values);
	}

	public static K FirstOrDefaultKey<K, V>(this Dictionary<K, V> dic, Func<K, V, bool> predicate)
	{
		foreach (KeyValuePair<K, V> pair in dic)
		{
			if (predicate(pair.Key, pair.Value))
				return pair.Key;
		}
		// With no match the result is default(K), which can't be told apart from a real key equal
		// to it, such as 0 for int keys.
		return default(K);
	}

	public static R[] Select<T, R>(this T[] array, Func<T, R> selector)
	{
		R[] result = new R[array.Length];
		for (int i = 0; i < array.Length; i++)
			result[i] = selector(array[i]);
		return result;
	}

	public static List<R> Select<T, R>(this List<T> list, Func<T, R> selector)
	{
		return list.ConvertAll(new Converter<T, R>(selector));
	}

	public static R[] SelectArray<T, R>(this T[] array, Func<T, R> selector)
	{
		return Select(array, selector);
	}

	public static R[] SelectArray<T, R>(this List<T> list, Func<T, R> selector)
	{
		return Select(list, selector).ToArray();
	}

	public static List<T> Where<T>(this List<T> list, Func<T, bool> predicate)
	{
		return list.FindAll(new Predicate<T>(predicate));
	}

	public static List<T> Distinct<T>(this List<T> list)
	{
		List<T> result = new List<T>();
		foreach (T item in list)
		{
			// Contains makes this quadratic in the list length. The first occurrence of each item
			// keeps its place.
			if (!result.Contains(item))
				result.Add(item);
		}
		return result;
	}

	public static float[][] ToFloats(this AntiCheatTools.ProtectedTypes.floatProtected[][] values)
	{
		// Null rows stay null, and each value goes through the explicit float conversion.
		return Array.ConvertAll(values, row => row == null ? null : Array.ConvertAll(row, v => (float)v));
	}

	public static string ToMD5(this string text)
	{
		return AntiCheatTools.Utils.Hash.GetHash(text, AntiCheatTools.Utils.HashType.MD5);
	}

	public static string ToRoman(this int number)
	{
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < values.Length; i++)
		{
			// Greedy from the largest value: 1994 gives M, then CM for 900, XC for 90 and IV,
			// producing MCMXCIV. Zero or a negative number gives an empty string.
			for (; number >= values[i]; number -= values[i])
				sb.Append(numerals[i]);
		}
		return sb.ToString();
	}
}
