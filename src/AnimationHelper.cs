using System;
using System.Collections;
using UnityEngine;

// NGUI fades and count-ups played by a hidden runner, and the global blink that "new" tags and alternating labels follow:
// every half cycle globalAlpha fades in, holds and fades out (beyond 0..1, callers clamp it), then globalBool flips and
// globalAlphaDelegate is called; globalAlpha3 pulses and globalTweenValue goes 0..1..0 for colour tweens.
public static class AnimationHelper
{
	public delegate void GlobalAlphaDelegate();

	private const float HALF_CYCLE = 1.5f;

	private static Runner _runner;
	private static GlobalAlphaDelegate _globalAlphaDelegate;

	public static float globalAlpha
	{
		get
		{
			float u = (Time.unscaledTime % HALF_CYCLE) / HALF_CYCLE;
			return 2.5f * (1f - Mathf.Abs(2f * u - 1f)) - 0.5f;
		}
	}

	public static float globalAlpha3
	{
		get { return 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * Mathf.PI / HALF_CYCLE); }
	}

	public static bool globalBool
	{
		get { return (int)(Time.unscaledTime / HALF_CYCLE) % 2 == 0; }
	}

	public static float globalTweenValue
	{
		get { return Mathf.PingPong(Time.unscaledTime, 1f); }
	}

	public static GlobalAlphaDelegate globalAlphaDelegate
	{
		get { _GetRunner(); return _globalAlphaDelegate; }
		set { _GetRunner(); _globalAlphaDelegate = value; }
	}

	public static void FadeUIWidget(UIWidget widget, float from, float to, float duration, float delay = 0f, EaseType easeType = EaseType.Default, SimpleCallback callback = null)
	{
		_Play(widget, duration, delay, easeType, t => widget.alpha = Mathf.Lerp(from, to, t), callback);
	}

	public static void FadeUIPanel(UIPanel panel, float from, float to, float duration, float delay = 0f, EaseType easeType = EaseType.Default, SimpleCallback callback = null)
	{
		_Play(panel, duration, delay, easeType, t => panel.alpha = Mathf.Lerp(from, to, t), callback);
	}

	public static void FadeFontSizeLabel(MHLabel label, int from, int to, float duration, EaseType easeType = EaseType.Default)
	{
		_Play(label, duration, 0f, easeType, t => label.fontSize = Mathf.RoundToInt(Mathf.Lerp(from, to, t)), null);
	}

	// Shows prefix + text + suffix while the label's colour turns from one colour to the other.
	public static void FadeColorLabel(MHLabel label, Color from, Color to, string text, float duration, string prefix, string suffix)
	{
		label.text = prefix + text + suffix;
		_Play(label, duration, 0f, EaseType.linear, t => label.color = Color.Lerp(from, to, t), null);
	}

	// Counts the label from one value to the other in the given number of steps, one step every interval seconds.
	public static void ChangeValueLabel(UILabel label, int from, int to, string prefix, string suffix, bool _1000Separter, int steps, float interval)
	{
		_GetRunner().StartCoroutine(_Count(label, from, to, prefix, suffix, _1000Separter, steps, interval));
	}

	private static IEnumerator _Count(UILabel label, int from, int to, string prefix, string suffix, bool separator, int steps, float interval)
	{
		for (int i = 1; i <= steps && label != null; i++)
		{
			int value = Mathf.RoundToInt(Mathf.Lerp(from, to, (float)i / steps));
			label.text = prefix + (separator ? PublicString.ToCommaString(value) : value.ToString()) + suffix;
			if (i < steps)
				yield return new WaitForSeconds(interval);
		}
	}

	private static void _Play(UnityEngine.Object target, float duration, float delay, EaseType easeType, Action<float> apply, SimpleCallback callback)
	{
		_GetRunner().StartCoroutine(_Tween(target, duration, delay, easeType, apply, callback));
	}

	// Default easing is iTween's default, ease-out exponential.
	private static IEnumerator _Tween(UnityEngine.Object target, float duration, float delay, EaseType easeType, Action<float> apply, SimpleCallback callback)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		for (float time = 0f; ; time += Time.deltaTime)
		{
			if (target == null)
				yield break;
			float p = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
			apply(p >= 1f || easeType == EaseType.linear ? p : 1f - Mathf.Pow(2f, -10f * p));
			if (p >= 1f)
				break;
			yield return null;
		}
		if (callback != null)
			callback.SendCallback();
	}

	private static Runner _GetRunner()
	{
		if (_runner == null)
		{
			GameObject go = new GameObject("[AnimationHelper]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		return _runner;
	}

	// Hosts the fades and calls globalAlphaDelegate when globalBool flips.
	private class Runner : MonoBehaviour
	{
		private bool _lastBool;

		void Start()
		{
			_lastBool = globalBool;
		}

		void Update()
		{
			if (globalBool == _lastBool)
				return;
			_lastBool = globalBool;
			if (_globalAlphaDelegate != null)
				_globalAlphaDelegate();
		}
	}
}
