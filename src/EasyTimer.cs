/*
 * Drives a 0-to-1 progress value over a duration, optionally after a delay and over several
 * repeats, calling start, per-frame and finish callbacks. External reuses the host's existing
 * timer only when autoDestroy is false, otherwise adds a new one, then stops its coroutines and
 * resets its settings. The fluent setters configure it before Call starts the run. With
 * autoDestroy the timer flags itself removed and destroys itself after finishing.
 */
using System;
using System.Collections;
using UnityEngine;

public class EasyTimer : MonoBehaviour
{
	private const float DEFAULT_DURATION = 0.2f;

	private float _duration;
	private float _delay;
	private float _startPercent;
	private int _repeat;
	private bool _autoDestroy;
	private Action<EasyTimer> _onProcess;
	private Action _onStart;
	private Action _onFinish;

	/// <summary>
	/// Flags a timer already handed to Destroy, so External adds a fresh component instead of
	/// reusing it.
	/// </summary>
	internal bool isRemoved;

	public float percentage { get; private set; }
	public bool isFinish { get; private set; }

	public static EasyTimer External(GameObject host, bool autoDestroy = true)
	{
		EasyTimer timer = autoDestroy ? null : host.GetComponent<EasyTimer>();
		if (timer == null || timer.isRemoved)
			timer = host.AddComponent<EasyTimer>();
		timer.StopAllCoroutines();
		timer._autoDestroy = autoDestroy;
		timer._duration = DEFAULT_DURATION;
		timer._delay = timer._startPercent = 0f;
		timer._repeat = 1;
		timer._onProcess = null;
		timer._onStart = timer._onFinish = null;
		timer.percentage = 0f;
		timer.isFinish = false;
		return timer;
	}

	public EasyTimer SetDuration(float duration) { _duration = duration; return this; }
	public EasyTimer SetDelay(float delay) { _delay = delay; return this; }
	public EasyTimer SetPercent(float percent) { _startPercent = Mathf.Clamp01(percent); return this; }
	public EasyTimer SetRepeat(int repeat) { _repeat = repeat; return this; }
	public EasyTimer SetOnProcess(Action<EasyTimer> onProcess) { _onProcess = onProcess; return this; }
	public EasyTimer SetOnStart(Action onStart) { _onStart = onStart; return this; }
	public EasyTimer SetOnFinish(Action onFinish) { _onFinish = onFinish; return this; }

	public Coroutine Call()
	{
		return StartCoroutine(_Run());
	}

	private IEnumerator _Run()
	{
		if (_delay > 0f)
			yield return new WaitForSeconds(_delay);
		if (_onStart != null)
			_onStart();
		for (int i = 0; i < _repeat; i++)
		{
			// Only the first repeat starts partway: duration 2 and percent 0.25 start time at 0.5,
			// so the first tick reports 0.25.
			float time = (i == 0 ? _startPercent : 0f) * _duration;
			while (true)
			{
				percentage = _duration > 0f ? Mathf.Clamp01(time / _duration) : 1f;
				// True only on the last repeat's final tick; a duration of 0 or less reports 1 on
				// the first tick.
				isFinish = percentage >= 1f && i == _repeat - 1;
				if (_onProcess != null)
					_onProcess(this);
				if (percentage >= 1f)
					break;
				yield return null;
				time += Time.deltaTime;
			}
		}
		if (_onFinish != null)
			_onFinish();
		if (_autoDestroy)
		{
			isRemoved = true;
			Destroy(this);
		}
	}
}
