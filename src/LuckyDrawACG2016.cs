/*
 * Only exposes the component as a static instance, set in Awake and cleared when that same
 * instance is destroyed.
 */
using UnityEngine;

public class LuckyDrawACG2016 : MonoBehaviour
{
	private static LuckyDrawACG2016 _instance;

	public static LuckyDrawACG2016 GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
