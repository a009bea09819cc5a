/*
 * Shows one story picture over the scene and closes it on timeout or tap. InitStory cancels any
 * running story and starts a coroutine that downloads the picture, places it, optionally switches
 * the music, fades the frame in and waits up to showTime seconds; Update sets the tap flag that
 * ends the wait early. After the wait, showOrder 0 hands both callbacks to GameManager.ShowDoor
 * and leaves the story up, while any other value fades out, hides it through Pause and then sends
 * callback and callback2 in that order.
 */
using System.Collections;
using UnityEngine;

public class StoryManager : MonoBehaviour
{
	private static StoryManager _instance;

	public GameObject storyRoot;
	public UITexture storyTexture;
	public UIWidget storyFrame;

	private bool _isTapped;

	public static StoryManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		storyRoot.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void Update()
	{
		if (storyRoot.activeSelf && (Input.GetMouseButtonDown(0) || Input.touchCount > 0))
		{
			_isTapped = true;
		}
	}

	// showPosition: 0 centre, 1 top, 2 bottom; bgm 0 keeps the music
	public void InitStory(string storyId, int showOrder, int showPosition, float showTime, int bgm, SimpleCallback callback, SimpleCallback callback2)
	{
		StopAllCoroutines();
		StartCoroutine(_ShowStory(storyId, showOrder, showPosition, showTime, bgm, callback, callback2));
	}

	IEnumerator _ShowStory(string storyId, int showOrder, int showPosition, float showTime, int bgm, SimpleCallback callback, SimpleCallback callback2)
	{
		// the story's picture is the server's
		WWW www = new WWW(APIConfig.serverUrl + "/story/" + storyId + ".png");
		yield return www;
		storyTexture.mainTexture = www.texture;
		// Top and bottom shift the picture by a quarter of the frame height: a 400-high frame
		// gives y 100 or -100.
		float y = showPosition == 1 ? storyFrame.height / 4f : (showPosition == 2 ? -storyFrame.height / 4f : 0f);
		storyTexture.transform.localPosition = new Vector3(0f, y, 0f);
		if (bgm > 0)
		{
			BaseSingleton<AudioManager>.GetInstance().PlayBGMusic((BGMusic)bgm, true, 0.5f);
		}
		// Cleared before the root is shown, so only a tap during this story can cut the wait;
		// Update ignores input while the root is hidden.
		_isTapped = false;
		storyRoot.SetActive(true);
		storyFrame.alpha = 0f;
		TweenAlpha.Begin(storyFrame.gameObject, 0.3f, 1f);
		float time = 0f;
		while (time < showTime && !_isTapped)
		{
			time += Time.deltaTime;
			yield return null;
		}
		if (showOrder == 0)
		{
			GameManager.GetInstance().ShowDoor(callback, callback2);
			yield break;
		}
		TweenAlpha.Begin(storyFrame.gameObject, 0.3f, 0f);
		yield return new WaitForSeconds(0.3f);
		Pause();
		if (callback != null)
		{
			callback.SendCallback();
		}
		if (callback2 != null)
		{
			callback2.SendCallback();
		}
	}

	public void Pause()
	{
		StopAllCoroutines();
		storyRoot.SetActive(false);
		storyTexture.mainTexture = null;
	}
}
