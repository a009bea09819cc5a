/*
 * Layers focus, attack lean, a forward chase, a backward punch and a fading shake onto a camera's
 * local position, recomputed each LateUpdate from the position captured in Awake. Focus and lean
 * form a target that the offset eases toward at followSpeed, and chase, shake and punch are added
 * on top. Public methods only change state, and isTotalPause freezes the camera where it is. The
 * static instance is whichever object woke most recently.
 */
using UnityEngine;

public class CameraTweenAnimation : MonoBehaviour
{
	public float focusRatio = 0.15f;
	public float phaseDistance = 100f;
	public float chaseDistance = 20f;
	public float punchDistance = 4f;
	public float followSpeed = 5f;

	public bool isTotalPause;

	private Vector3 _basePosition;
	private Vector3 _offset;
	private Vector3 _focus;
	private Vector3 _phase;
	private float _punchStrength = GlobalStatus.CAMPUNCHSTRENGTH;
	private float _punch;
	private float _chaseTiming = 0.5f;
	private float _chaseTime = -1f;
	private float _shakeStrength;
	private float _shakeTime;
	private float _shakeDuration;

	private static CameraTweenAnimation _instance;

	public static CameraTweenAnimation GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		_basePosition = transform.localPosition;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void LateUpdate()
	{
		if (isTotalPause)
			return;
		Vector3 target = _focus + _phase;
		if (_chaseTime >= 0f)
		{
			_chaseTime += Time.deltaTime;
			// Chase follows a half sine: 0 at the start, full chaseDistance at half of
			// _chaseTiming, and back to 0 at the end. With a timing of 0.5, that is 20 units at
			// 0.25 s.
			target += Vector3.forward * chaseDistance * Mathf.Sin(Mathf.Clamp01(_chaseTime / _chaseTiming) * Mathf.PI);
			if (_chaseTime >= _chaseTiming)
				_chaseTime = -1f;
		}
		_offset = Vector3.Lerp(_offset, target, Mathf.Clamp01(Time.deltaTime * followSpeed));
		Vector3 shake = Vector3.zero;
		if (_shakeTime < _shakeDuration)
		{
			_shakeTime += Time.deltaTime;
			// The shake is random within a circle and shrinks linearly to zero over its duration.
			shake = (Vector3)(Random.insideUnitCircle * _shakeStrength * (1f - _shakeTime / _shakeDuration));
		}
		// Punch decays toward 0 at 5 per second, so a strength of 1 fades out in 0.2 s.
		_punch = Mathf.MoveTowards(_punch, 0f, Time.deltaTime * 5f);
		transform.localPosition = _basePosition + _offset + shake + Vector3.back * punchDistance * _punch;
	}

	public void SetFocus(Vector3 worldPosition)
	{
		Vector3 local = transform.parent != null ? transform.parent.InverseTransformPoint(worldPosition) : worldPosition;
		// Only focusRatio of the parent-space distance from the base position is used, so 10 units
		// with a ratio of 0.15 gives 1.5.
		_focus = (local - _basePosition) * focusRatio;
	}

	public void ResetFocus()
	{
		_focus = Vector3.zero;
		_phase = Vector3.zero;
	}

	public void AttackPhaseAnimation(Vector2 lean)
	{
		_phase = new Vector3(lean.x, lean.y, 0f) * phaseDistance;
	}

	public void SetChaseTiming(float time)
	{
		_chaseTiming = Mathf.Max(0.01f, time);
	}

	public void SetChase()
	{
		// A chase already in progress is not restarted.
		if (_chaseTime < 0f)
			_chaseTime = 0f;
	}

	public void SetPunchStrength(float strength)
	{
		_punchStrength = strength;
	}

	public void PunchAnimation()
	{
		_punch = _punchStrength;
	}

	public void Shake(float strength, float duration)
	{
		_shakeStrength = strength;
		_shakeDuration = duration;
		_shakeTime = 0f;
	}
}
