/*
 * Gives each subclass type a single static instance, which subclasses assign themselves.
 */
using UnityEngine;

public class MenuSceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	public static T GetInstance()
	{
		return _instance;
	}
}
