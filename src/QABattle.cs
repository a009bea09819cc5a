/*
 * Keeps a static handle to the live component and can hide its root object for a given time,
 * reactivating it through a delayed action.
 */
using UnityEngine;

public class QABattle : MonoBehaviour
{
	public GameObject goRoot;

	private static QABattle _instance;

	public static QABattle GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void HideAndShow(float duration)
	{
		goRoot.SetActive(false);
		GameTools.DelayAction(this, () => goRoot.SetActive(true), duration);
	}
}
