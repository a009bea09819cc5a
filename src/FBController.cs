// No Facebook app on this platform: nobody is signed in and every request fails.
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Singleton that survives scene loads and whose Login and API calls always fail. Each logs the
/// request, then reports an error one frame later through a coroutine; the success and cancel
/// callbacks are never called.
/// </summary>
public class FBController : MonoBehaviour
{
	private const string NOT_AVAILABLE = "Facebook is not available on this platform";

	private static FBController _instance;

	public Dictionary<string, Texture2D> profilePicDic = new Dictionary<string, Texture2D>();
	public Action downloadCompleteDelegate;

	public string UserID { get; private set; }
	public string UserAccessToken { get; private set; }

	public bool IsLoggedIn
	{
		get { return !string.IsNullOrEmpty(UserAccessToken); }
	}

	/// <summary>
	/// Creates a DontDestroyOnLoad host on first use. Awake also stores each new component, so any
	/// FBController created elsewhere replaces the stored instance.
	/// </summary>
	public static FBController GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("[FBController]");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<FBController>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void Login(Action onComplete, Action<string> onError, Action onCancel)
	{
		UnityEngine.Debug.Log("FBController.Login: " + NOT_AVAILABLE + " (app id '" + FB.AppId + "')");
		StartCoroutine(_Answer(() => onError(NOT_AVAILABLE)));
	}

	public void API(HttpMethod method, string query, string parameters, Action<FBAPIResult> onResult, Action<string> onError)
	{
		UnityEngine.Debug.Log("FBController.API " + method + " " + query + parameters + ": not signed in");
		StartCoroutine(_Answer(() => onError("not signed in")));
	}

	/// <summary>
	/// Waits one frame so the error callback runs after the caller's Login or API call has
	/// returned, not inside it.
	/// </summary>
	private IEnumerator _Answer(Action answer)
	{
		yield return null;
		answer();
	}
}
