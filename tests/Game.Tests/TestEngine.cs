using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AntiCheatTools.CheatDetection;
using UnityEngine;

// The engine stand-in is one global world, so the game's tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Runs the engine stand-in for the game's tests: a fresh world and save folder per test, frames stepped as the game sees them.
public static class TestEngine
{
	// Destroys every object, resets time and input, and points the save folder (PlayerPrefs, Restore) at a new temporary one.
	public static string Fresh()
	{
		PlayerLoop.Reset();
		// the game hooks these once for its whole life (GameManager.Start, LogManager): a test's objects are gone now
		ClearStaticEvents(typeof(CheatDetector));
		ClearStaticEvents(typeof(Application));
		string folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", folder);
		// APIConfig reads the server's address once: a free loopback port unless a run has set it already
		if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
		{
			// Port 0 lets the system pick a free loopback port; the listener stops at once and
			// only its number is kept.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
			probe.Stop();
		}
		return folder;
	}

	/// <summary>
	/// Field-like events keep their handlers in a private static field of the same name, so nulling
	/// it drops them all; an event without such a field throws here.
	/// </summary>
	public static void ClearStaticEvents(Type type)
	{
		foreach (EventInfo e in type.GetEvents(BindingFlags.Public | BindingFlags.Static))
			type.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public static void Frames(int count, float deltaTime = 1f / 30f)
	{
		for (int i = 0; i < count; i++) PlayerLoop.Step(deltaTime);
	}

	// Steps frames until done() holds or maxFrames have run; returns done().
	public static bool RunUntil(Func<bool> done, int maxFrames = 3000, float deltaTime = 1f / 30f)
	{
		// done() is checked before each step, so a condition already true runs no frame.
		for (int i = 0; i < maxFrames && !done(); i++) PlayerLoop.Step(deltaTime);
		return done();
	}
}
