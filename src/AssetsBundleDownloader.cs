/*
 * Downloads bundle zips one at a time through a lazily created singleton that survives scene
 * loads. Each zip is fetched from the configured download path and unpacked into the folder of its
 * bundle's fileName; a bundle whose hash does not then match is deleted. Request errors and
 * unreadable zips or file errors are logged and that bundle is skipped, progress is kept in state,
 * and onDone runs after the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class AssetsBundleDownloader : MonoBehaviour
{
	private static AssetsBundleDownloader _instance;

	/// <summary>
	/// Shows progress such as 2/5 during a run and is empty otherwise.
	/// </summary>
	public string state = string.Empty;

	public static AssetsBundleDownloader GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[AssetsBundleDownloader]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<AssetsBundleDownloader>();
		}
		return _instance;
	}

	public void Download(List<BundleInfo> bundles, Action onDone)
	{
		StartCoroutine(_Download(bundles, onDone));
	}

	private IEnumerator _Download(List<BundleInfo> bundles, Action onDone)
	{
		for (int i = 0; i < bundles.Count; i++)
		{
			BundleInfo bundle = bundles[i];
			state = (i + 1) + "/" + bundles.Count;
			WWW www = new WWW(YPData.assetsBundleDownloadPath.TrimEnd('/') + "/" + bundle.zipFileName);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("AssetsBundleDownloader: " + bundle.zipFileName + ": " + www.error);
				continue;
			}
			try
			{
				string folder = Path.GetDirectoryName(bundle.fileName);
				Directory.CreateDirectory(folder);
				// The trailing separator makes the prefix test exact, so an entry resolving to a
				// sibling folder such as Bundles2 does not pass as inside Bundles.
				string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				using (ZipArchive zip = new ZipArchive(new MemoryStream(www.bytes)))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						string path = Path.GetFullPath(Path.Combine(folder, entry.FullName));
						if (!path.StartsWith(root, StringComparison.Ordinal))
						{
							Debug.LogWarning("AssetsBundleDownloader: " + bundle.zipFileName + ": entry outside bundle folder: " + entry.FullName);
							continue;
						}
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						// Entries with an empty Name are folders; only their directory is created.
						if (entry.Name.Length > 0)
							entry.ExtractToFile(path, true);
					}
				}
				// not the listed file: the next check fetches it again
				if (AssetsBundleHelper.FileHash(bundle.fileName) != bundle.hash)
				{
					Debug.LogWarning("AssetsBundleDownloader: " + bundle.zipFileName + " does not hold the listed bundle");
					File.Delete(bundle.fileName);
				}
			}
			catch (Exception e) when (e is InvalidDataException || e is IOException)
			{
				Debug.LogWarning("AssetsBundleDownloader: " + bundle.zipFileName + ": " + e.Message);
			}
		}
		state = string.Empty;
		onDone();
	}
}
