/*
 * Builds new arrays rather than resizing. Add copies into an array one longer and puts the item
 * last, and Merge places the second array after the first. Neither changes its inputs.
 */
using System;

namespace MH
{
	public static class ArrayLib
	{
		public static T[] Add<T>(T[] array, T item)
		{
			T[] result = new T[array.Length + 1];
			Array.Copy(array, result, array.Length);
			result[array.Length] = item;
			return result;
		}

		public static T[] Merge<T>(T[] first, T[] second)
		{
			T[] result = new T[first.Length + second.Length];
			Array.Copy(first, result, first.Length);
			Array.Copy(second, 0, result, first.Length, second.Length);
			return result;
		}
	}
}
