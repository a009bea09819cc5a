/*
 * Shows one or two effect levels for a set time, measured with Time.timeSinceLevelLoad, and Update
 * turns them off once that time has passed. A _startTime of -1 marks the idle state. For example,
 * EnableEffect(2, 1.5) at t = 10 shows both levels until the first frame at or after t = 11.5.
 */
using UnityEngine;

public class EffectLevelEnabler : MonoBehaviour 
{
	public GameObject level1;
	public GameObject level2;

	private float _startTime = -1;
	private float _duration;

	public bool isPlaying
	{
		get
		{
			return _startTime != -1;
		}
	}

	// Use this for initialization
	void Start () 
	{
		CloseEffect();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isPlaying && (Time.timeSinceLevelLoad - _startTime) >= _duration)
		{
			DisableEffect();
		}
	}

	/// <summary>
	/// A call made while an effect is playing closes the effect first, so the timer restarts from
	/// the new call.
	/// </summary>
	public void EnableEffect(int level, float duration = 1)
	{
		if (isPlaying)
		{
			DisableEffect();
		}

		OpenEffect(level);

		_duration = duration;
		_startTime = Time.timeSinceLevelLoad;
	}

	public void DisableEffect()
	{
		_startTime = -1;

		CloseEffect();
	}

	private void OpenEffect(int level)
	{
		// Level 1 or lower shows only level1; any higher level shows both objects.
		if (level <= 1)
		{
			level1.SetActive(true);
		}
		else
		{
			level1.SetActive(true);
			level2.SetActive(true);
		}
	}

	private void CloseEffect()
	{
		level1.SetActive(false);
		level2.SetActive(false);
	}
}
