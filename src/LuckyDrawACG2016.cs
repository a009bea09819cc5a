using UnityEngine;

// The lucky draw booth of the ACG 2016 fair: its scene holds this object, and while it is there the draw runs on its
// own (no shop page behind it, and the game's managers are not kept across scenes).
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
