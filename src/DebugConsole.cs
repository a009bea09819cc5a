/*
 * Keeps static timing fields and one persistent console object. CreateInstance does nothing once
 * the instance exists, and the object survives scene loads.
 */
using UnityEngine;

// Battle loading times, in ms.
public class DebugConsole : MonoBehaviour
{
	private static DebugConsole _instance;

	public static double startLogTime;
	public static double startLogTime2;
	public static double endLogTime;
	public static double endLogTime2;

	public static void CreateInstance()
	{
		if (_instance != null)
			return;
		GameObject go = new GameObject("[DebugConsole]");
		DontDestroyOnLoad(go);
		_instance = go.AddComponent<DebugConsole>();
	}
}
