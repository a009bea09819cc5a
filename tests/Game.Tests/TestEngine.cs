using System;
using System.Collections;
using System.Collections.Generic;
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
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
			probe.Stop();
		}
		return folder;
	}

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
		for (int i = 0; i < maxFrames && !done(); i++) PlayerLoop.Step(deltaTime);
		return done();
	}

	// Serialized object fields of the game's scripts as a scene sets them: each empty array or list of parts (isPart) gets
	// count(field) items, each empty part field one; make(field, index or -1 for a single part, type) gives the part.
	public static void Wire(Component c, Func<Type, bool> isPart, Func<FieldInfo, int> count, Func<FieldInfo, int, Type, object> make)
	{
		for (Type t = c.GetType(); t.Assembly == typeof(BattleController).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly)
					continue;
				Type ft = f.FieldType;
				object value = f.GetValue(c);
				Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (et != null && (value == null || ((IList)value).Count == 0))
				{
					int n = isPart(et) ? count(f) : 0;
					IList list = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
					for (int i = 0; i < n; i++)
					{
						object item = make(f, i, et);
						if (ft.IsArray) list[i] = item;
						else list.Add(item);
					}
					f.SetValue(c, list);
				}
				else if (et == null && value == null && isPart(ft))
					f.SetValue(c, make(f, -1, ft));
			}
	}
}
