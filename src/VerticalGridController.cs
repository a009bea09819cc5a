/*
 * Registers the first instance to wake as the globally reachable grid controller and clears it
 * when that instance is destroyed; later copies are not registered.
 */
using UnityEngine;

public class VerticalGridController : GridControllerBase
{
	private static VerticalGridController _instance;

	public static VerticalGridController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
