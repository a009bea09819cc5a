using System.Collections.Generic;
using UnityEngine;

// Developer overlay: keeps the last log lines and the battle loading times (ms) the loader and the battle GUI record.
public class DebugConsole : MonoBehaviour
{
	private const int MAX_LINES = 100;

	private static DebugConsole _instance;

	public static double startLogTime;
	public static double startLogTime2;
	public static double endLogTime;
	public static double endLogTime2;

	private readonly Queue<string> _lines = new Queue<string>();

	public static void CreateInstance()
	{
		if (_instance != null)
			return;
		GameObject go = new GameObject("[DebugConsole]");
		DontDestroyOnLoad(go);
		_instance = go.AddComponent<DebugConsole>();
	}

	void OnEnable()
	{
		Application.logMessageReceived += _OnLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= _OnLog;
	}

	private void _OnLog(string condition, string stackTrace, LogType type)
	{
		_lines.Enqueue(type + ": " + condition);
		if (_lines.Count > MAX_LINES)
			_lines.Dequeue();
	}
}
