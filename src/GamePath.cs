using System.IO;
using UnityEngine;

public static class GamePath
{
	// The folder the downloaded asset bundles, their list and the API log are kept in (made on first use);
	// withFileProtocol gives it as a file:// URL for WWW.
	public static string GetBundlesPath(bool withFileProtocol)
	{
		string path = Application.persistentDataPath + "/Bundles";
		Directory.CreateDirectory(path);
		return withFileProtocol ? "file://" + path : path;
	}
}
