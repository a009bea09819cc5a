using System.IO;
using UnityEngine;

public static class GamePath
{
	public static string GetBundlesPath(bool withFileProtocol)
	{
		string path = Application.persistentDataPath + "/Bundles";
		Directory.CreateDirectory(path);
		return withFileProtocol ? "file://" + path : path;
	}
}
