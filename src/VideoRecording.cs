// Recording the battle on video for sharing: not available on this platform, so recording never starts (isRec stays false).
using System.Collections.Generic;
using UnityEngine;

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

	// The stage and floor names would go with the video.
	public void StopRecording(Dictionary<string, object> metadata)
	{
		isRec = false;
	}

	public void ShowSharingModal()
	{
		Debug.Log("VideoRecording: no video to share");
	}
}
