// No Facebook app on this platform: share requests are logged, nothing is posted.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent helper for share requests and screen captures; each Share method only formats a text
/// line, with a picture for stage results, and hands it to _Share.
/// </summary>
public class ShareManager : MonoBehaviour
{
	private static ShareManager _instance;

	private Texture2D _battleCapture;

	/// <summary>
	/// On first use, builds a GameObject that survives scene loads; AddComponent runs Awake at
	/// once, which also sets _instance.
	/// </summary>
	public static ShareManager GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[ShareManager]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<ShareManager>();
		}
		return _instance;
	}

	/// <summary>
	/// Whichever instance wakes last is the one GetInstance returns.
	/// </summary>
	void Awake()
	{
		_instance = this;
	}

	private void _Share(ShareLocation location, string content, Texture2D picture = null)
	{
		UnityEngine.Debug.Log("ShareManager: not posted to " + location + ": " + content + (picture != null ? " [picture " + picture.width + "x" + picture.height + "]" : ""));
	}

	public void ShareCard(Card card, ShareLocation location) { _Share(location, "card " + card.name + " (monster " + card.monsterId + ")"); }

	public void ShareLink(string url, ShareLocation location) { _Share(location, "link " + url); }

	public void ShareAnnouncement(string url, ShareLocation location) { _Share(location, "announcement " + url); }

	public void ShareUserLevelUp(ShareLocation location) { _Share(location, "level up to Lv." + YPData.userData.lv); }

	public void ShareProfile(ShareLocation location) { _Share(location, "profile of " + YPData.userData.uid); }

	public void ShareMissionComplete(int missionId, ShareLocation location) { _Share(location, "mission " + missionId + " complete"); }

	/// <summary>
	/// Lists only the dictionary's values, comma-separated, in its enumeration order.
	/// </summary>
	public void ShareTeam(Dictionary<int, int> team, ShareLocation location) { _Share(location, "team of cards " + string.Join(",", team.Values)); }

	public void ShareStageComplete(Texture2D picture, ShareLocation location) { _Share(location, "stage " + YPData.curFloorData.stageName + " complete", picture); }

	public void ShareFiniteCycle(Texture2D picture, ShareLocation location) { _Share(location, "finite cycle " + YPData.curFloorData.stageName + " complete", picture); }

	public void ShareZeroDiamondChallengeFloorComplete(Texture2D picture, ShareLocation location)
	{
		_Share(location, "challenge " + YPData.curFloorData.stageName + " complete without diamonds", picture);
	}

	public void CaptureCurrentScreen(Action<Texture2D> callback)
	{
		StartCoroutine(_Capture(callback));
	}

	public void CaptureCurrentScreenBattle()
	{
		StartCoroutine(_Capture(picture => _battleCapture = picture));
	}

	/// <summary>
	/// Each call allocates a new screen-sized RGBA32 texture and gives it to the callback; nothing
	/// here releases it.
	/// </summary>
	private IEnumerator _Capture(Action<Texture2D> callback)
	{
		// ReadPixels copies from the active render target, so waiting for the end of the frame
		// reads the finished frame; Apply then uploads the pixels.
		yield return new WaitForEndOfFrame();
		Texture2D picture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
		picture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		picture.Apply();
		callback(picture);
	}
}
