/*
 * Returns a native library's string for an existing file, with spaces stripped and the result
 * logged, or an empty string when the file is missing. It also builds a bundle's path in the
 * bundles folder.
 */
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public class AssetsBundleHelper
{
	[DllImport("native2", EntryPoint = "function6001")]
	private static extern string function6001(string byteString);

	[DllImport("native2", EntryPoint = "function6002")]
	private static extern string function6002(string filePath);

	public static string FileHash(string path)
	{
		string text = string.Empty;
		if (!File.Exists(path))
		{
			return text;
		}
		text = function6002(path);
		// Spaces are stripped before the empty check, so a result made only of spaces is logged as
		// NULL and returned empty.
		text = text.Replace(" ", string.Empty);
		if (!string.IsNullOrEmpty(text))
		{
			Debug.Log("SHA1 Hash == " + text);
		}
		else
		{
			Debug.Log("SHA1 Hash is NULL!!!!");
		}
		return text;
	}

	public static string BundlePath(string md5Name)
	{
		string text = md5Name + ".unity3d";
		// For the name "ab12" this gives the bundles folder followed by "/ab12.unity3d".
		return GamePath.GetBundlesPath(false) + "/" + text;
	}
}
