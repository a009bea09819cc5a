/*
 * Forwards log calls to Unity and keeps named timers as start offsets on one stopwatch that starts
 * when the class loads. TryGetValue leaves the start at 0 for an unset name, so reading it
 * measures from that stopwatch's start.
 */
using System.Collections.Generic;
using System.Diagnostics;

public static class Watchdog
{
	private static readonly Stopwatch _clock = Stopwatch.StartNew();
	private static readonly Dictionary<string, double> _timers = new Dictionary<string, double>();

	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void SetTimer(string name)
	{
		_timers[name] = _clock.Elapsed.TotalMilliseconds;
	}

	// ms since SetTimer(name); keep false restarts the timer
	public static double ReadTimer(string name, bool keep = true)
	{
		double start;
		_timers.TryGetValue(name, out start);
		double ms = _clock.Elapsed.TotalMilliseconds - start;
		if (!keep)
			SetTimer(name);
		return ms;
	}

	public static double ReadTimer(string name, int restartAt)
	{
		double ms = ReadTimer(name);
		// Moves the start back so the timer already reads restartAt ms. If the read returns 1500
		// and restartAt is 200, the next read gives 200 plus the time elapsed since.
		_timers[name] = _clock.Elapsed.TotalMilliseconds - restartAt;
		return ms;
	}
}
