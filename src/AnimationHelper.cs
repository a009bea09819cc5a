/*
 * Time-based UI animation helpers. The global blink values come from Time.unscaledTime with a
 * 1.5-second half cycle, so every caller stays in phase and timeScale has no effect on them. Fades
 * and counters reschedule themselves through GameTools.DoAction. _Play applies an optional delay,
 * then _Step applies eased progress each step until it reaches 1 and fires the callback. _Count
 * writes one value per interval. Setting globalAlphaDelegate starts a _Blink loop that calls the
 * delegate whenever globalBool flips and stops once the delegate is null.
 */
using System;
using UnityEngine;

public static class AnimationHelper
{
	public delegate void GlobalAlphaDelegate();

	private const float HALF_CYCLE = 1.5f;

	private static GlobalAlphaDelegate _globalAlphaDelegate;
	private static CoroutineHelper _blink;

	public static float globalAlpha
	{
		get
		{
			// u runs from 0 to 1 every 1.5 s, giving a triangle wave scaled to the range -0.5..2.0
			// and not clamped. For example, u = 0.25 gives 2.5 × 0.5 - 0.5 = 0.75, and u = 0.5
			// gives 2.0.
			float u = (Time.unscaledTime % HALF_CYCLE) / HALF_CYCLE;
			return 2.5f * (1f - Mathf.Abs(2f * u - 1f)) - 0.5f;
		}
	}

	public static float globalAlpha3
	{
		// A sine wave with a 3-second period, ranging from 0 to 1.
		get { return 0.5f + 0.5f * Mathf.Sin(Time.unscaledTime * Mathf.PI / HALF_CYCLE); }
	}

	public static bool globalBool
	{
		// True for the first 1.5 s, false for the next 1.5 s, and so on.
		get { return (int)(Time.unscaledTime / HALF_CYCLE) % 2 == 0; }
	}

	public static float globalTweenValue
	{
		// Rises from 0 to 1 and back over 2 seconds.
		get { return Mathf.PingPong(Time.unscaledTime, 1f); }
	}

	public static GlobalAlphaDelegate globalAlphaDelegate
	{
		get { return _globalAlphaDelegate; }
		set
		{
			_globalAlphaDelegate = value;
			// Starts a loop only when none is running; replacing the delegate reuses the running
			// loop.
			if (_blink == null && value != null)
				_Blink(globalBool);
		}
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

	public static void FadeColorLabel(MHLabel label, Color from, Color to, string text, float duration, string prefix, string suffix)
	{
		label.text = prefix + text + suffix;
		_Play(label, duration, 0f, EaseType.linear, t => label.color = Color.Lerp(from, to, t), null);
	}

	public static void ChangeValueLabel(UILabel label, int from, int to, string prefix, string suffix, bool _1000Separter, int steps, float interval)
	{
		_Count(label, from, to, prefix, suffix, _1000Separter, steps, interval, 1);
	}

	private static void _Count(UILabel label, int from, int to, string prefix, string suffix, bool separator, int steps, float interval, int i)
	{
		if (label == null || i > steps)
			return;
		// i runs from 1 to steps, so the first value shown is already one step past from. For
		// example, 0 to 100 in 4 steps shows 25, 50, 75, 100. With steps 0 nothing is shown.
		int value = Mathf.RoundToInt(Mathf.Lerp(from, to, (float)i / steps));
		label.text = prefix + (separator ? PublicString.ToCommaString(value) : value.ToString()) + suffix;
		if (i < steps)
			GameTools.DoAction(() => _Count(label, from, to, prefix, suffix, separator, steps, interval, i + 1), interval);
	}

	private static void _Play(UnityEngine.Object target, float duration, float delay, EaseType easeType, Action<float> apply, SimpleCallback callback)
	{
		if (delay > 0f)
			GameTools.DoAction(() => _Step(target, duration, Time.time, easeType, apply, callback), delay);
		else
			_Step(target, duration, Time.time, easeType, apply, callback);
	}

	// iTween's default ease, easeOutExpo
	private static void _Step(UnityEngine.Object target, float duration, float start, EaseType easeType, Action<float> apply, SimpleCallback callback)
	{
		// A destroyed target ends the loop without firing the callback.
		if (target == null)
			return;
		// A zero or negative duration jumps straight to the end.
		float p = duration > 0f ? Mathf.Clamp01((Time.time - start) / duration) : 1f;
		// The final step applies exactly 1, because the ease curve at p = 1 gives only about
		// 0.999.
		apply(p >= 1f || easeType == EaseType.linear ? p : 1f - Mathf.Pow(2f, -10f * p));
		if (p < 1f)
			GameTools.DoAction(() => _Step(target, duration, start, easeType, apply, callback));
		else if (callback != null)
			callback.SendCallback();
	}

	private static void _Blink(bool last)
	{
		_blink = GameTools.DoAction(() =>
		{
			if (_globalAlphaDelegate == null)
			{
				_blink = null;
				return;
			}
			// The delegate runs only on a flip, not on every poll.
			if (globalBool != last)
				_globalAlphaDelegate();
			_Blink(globalBool);
		});
	}
}
