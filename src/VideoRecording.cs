// Not available on this platform: recording never starts.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A lazily created singleton whose methods only log or clear the flag. Nothing here sets isRec to
/// true, and StartRecording does nothing.
/// </summary>
public class VideoRecording
{
	private static VideoRecording _instance;

	public bool isRec;

	public static VideoRecording GetInstance()
	{
		if (_instance == null)
			_instance = new VideoRecording();
		return _instance;
	}

	public void Setup()
	{
		Debug.Log("VideoRecording: not available on this platform");
	}

	public void StartRecording()
	{
	}

	public void StopRecording(Dictionary<string, object> metadata)
	{
		isRec = false;
	}

	public void ShowSharingModal()
	{
		Debug.Log("VideoRecording: no video to share");
	}
}
