/*
 * Runs the title sequence. StartRunSplashScreen2 plays each splash in turn and then shows the
 * title, and ReadyToStart waits for that to finish before pulsing a tap prompt. The first mouse
 * press or touch hides the prompt, plays a click and calls GameManager.StartLanding. The two
 * coroutines meet only through _isSplashDone, so ReadyToStart may be called before or during the
 * splashes.
 */
using System.Collections;
using UnityEngine;

public class TitleUIController : MonoBehaviour
{
	private static TitleUIController _instance;

	public UIWidget[] splashes;
	public GameObject goTitle;
	public UILabel tapLabel;
	public float splashTime = 1.5f;

	private bool _isSplashDone;
	private bool _isReady;

	public static TitleUIController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		tapLabel.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void StartRunSplashScreen2()
	{
		_isSplashDone = false;
		goTitle.SetActive(false);
		StartCoroutine(_RunSplash());
	}

	IEnumerator _RunSplash()
	{
		foreach (UIWidget splash in splashes)
		{
			splash.alpha = 0f;
			splash.gameObject.SetActive(true);
			TweenAlpha.Begin(splash.gameObject, 0.3f, 1f);
			// Each splash lasts splashTime plus the 0.3 s fade-out, so about 1.8 s with the
			// default of 1.5; the fade-in overlaps the wait.
			yield return new WaitForSeconds(splashTime);
			TweenAlpha.Begin(splash.gameObject, 0.3f, 0f);
			yield return new WaitForSeconds(0.3f);
			splash.gameObject.SetActive(false);
		}
		goTitle.SetActive(true);
		_isSplashDone = true;
	}

	public void ReadyToStart()
	{
		StartCoroutine(_WaitForTap());
	}

	IEnumerator _WaitForTap()
	{
		while (!_isSplashDone)
		{
			yield return null;
		}
		tapLabel.gameObject.SetActive(true);
		_isReady = true;
		while (_isReady)
		{
			// Alpha swings between 0 and 1, completing one cycle every 2π/4 ≈ 1.57 s.
			tapLabel.alpha = 0.5f + 0.5f * Mathf.Sin(Time.time * 4f);
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
			{
				_isReady = false;
				tapLabel.gameObject.SetActive(false);
				BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
				GameManager.GetInstance().StartLanding();
			}
			yield return null;
		}
	}
}
