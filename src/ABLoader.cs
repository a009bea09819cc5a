/*
 * Keeps the asset bundle manifest and its hash, and queues for download the bundles whose local
 * file does not match. The manifest is a JSON object whose values are '|'-separated strings: field
 * 0 is a file hash, field 1 an integer bundle type, field 2 a further name. It is saved in
 * bundles.json as the hash, a newline, then the JSON. Awake loads this file, setting
 * jsonHashFromServer drops the manifest when the hashes differ, and StoreJson saves a new one.
 * _QueueMissing fills the queue, and StartDownload hands the queue to AssetsBundleDownloader.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class ABLoader : MonoBehaviour
{
	public static int MaxABOfSameType = 10000;

	/// <summary>
	/// Set both by GetInstance, which lazily creates a persistent "[ABLoader]" object, and by
	/// Awake.
	/// </summary>
	private static ABLoader _instance;

	public JsonData abJsonData;
	public bool isDownloading;
	public bool isLoading;

	private string _storedHash;
	private string _serverHash;
	private readonly List<BundleInfo> _queue = new List<BundleInfo>();

	public static ABLoader GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[ABLoader]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<ABLoader>();
		}
		return _instance;
	}

	private static string _ListPath
	{
		get { return GamePath.GetBundlesPath(false) + "/bundles.json"; }
	}

	void Awake()
	{
		_instance = this;
		if (File.Exists(_ListPath))
		{
			// Only the first newline splits the text, so any newlines inside the JSON stay intact.
			string[] stored = File.ReadAllText(_ListPath).Split(new char[] { '\n' }, 2);
			_storedHash = stored[0];
			abJsonData = JsonMapper.ToObject(stored[1]);
		}
	}

	public string jsonHashFromServer
	{
		set
		{
			_serverHash = value;
			// On a hash mismatch the manifest becomes null, so _QueueMissing queues nothing until
			// StoreJson supplies fresh data.
			if (_storedHash != value)
				abJsonData = null;
		}
	}

	public static void StoreJson(JsonData data)
	{
		ABLoader loader = GetInstance();
		loader.abJsonData = data;
		// The stored hash is whatever jsonHashFromServer last set, so set that before calling
		// this.
		loader._storedHash = loader._serverHash;
		Directory.CreateDirectory(Path.GetDirectoryName(_ListPath));
		File.WriteAllText(_ListPath, loader._storedHash + "\n" + data.ToJson());
	}

	public bool IsAnythingNeedToLoad()
	{
		return _queue.Count > 0;
	}

	public void AddDownload(AssetsBundleType type, string orgName)
	{
		// Matches entries whose type field equals the enum's integer text and whose third field
		// equals orgName.
		_QueueMissing(parts => parts[1] == ((int)type).ToString() && parts[2] == orgName);
	}

	public void DownloadAll(SimpleCallback callback)
	{
		_QueueMissing(parts => true);
		StartDownload(callback);
	}

	public void UpdateAssetsBundle()
	{
		isLoading = true;
		API.Request<ReturnJSONData.AssetBundleCheckData>(APIEntry.apiBundleCheck, new Dictionary<string, object>(), data => {
			isLoading = false;
			// Queues every type except Monsters; the response data itself is not read.
			_QueueMissing(parts => parts[1] != ((int)AssetsBundleType.Monsters).ToString());
			StartDownload(null);
		}, data => {
			isLoading = false;
			return false;
		});
	}

	internal void StartDownload(SimpleCallback callback)
	{
		// With nothing queued or no download path set, the queue is emptied and the callback fires
		// at once.
		if (_queue.Count == 0 || string.IsNullOrEmpty(YPData.assetsBundleDownloadPath))
		{
			_queue.Clear();
			if (callback != null)
				callback.SendCallback();
			return;
		}
		isDownloading = true;
		// The copy goes to the downloader and the queue is emptied, so bundles queued during the
		// download start a new batch.
		List<BundleInfo> bundles = new List<BundleInfo>(_queue);
		_queue.Clear();
		AssetsBundleDownloader.GetInstance().Download(bundles, () => {
			isDownloading = false;
			if (callback != null)
				callback.SendCallback();
		});
	}

	private void _QueueMissing(System.Func<string[], bool> match)
	{
		if (abJsonData == null)
			return;
		for (int i = 0; i < abJsonData.Count; i++)
		{
			string name = abJsonData.GetKey(i);
			string[] parts = abJsonData[i].ToString().Split('|');
			string path = AssetsBundleHelper.BundlePath(name);
			// Skips entries with fewer than three fields, entries the filter rejects, files whose
			// hash already matches, and paths already queued, so repeated calls add no duplicates.
			if (parts.Length < 3 || !match(parts) || AssetsBundleHelper.FileHash(path) == parts[0] || _queue.Exists(b => b.fileName == path))
				continue;
			// int.Parse throws if the type field is not an integer.
			_queue.Add(new BundleInfo(path, name + ".zip", parts[0], (AssetsBundleType)int.Parse(parts[1])));
		}
	}
}
