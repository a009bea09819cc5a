// The start: builds the boot scene as Unity would load it, then runs the player loop frame by frame with the run's input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
	public class Options
	{
		public int frames = -1;
		public float seconds = -1f;
		public float fps = 30f;
		// frame -> what happens on it: a GameObject name to tap (NGUI click), "" for a touch on the screen, or name=text to type.
		public List<KeyValuePair<int, string>> inputs = new List<KeyValuePair<int, string>>();
		// frame -> the GameObject a finger drags sideways out of the tower, from that frame on
		public List<KeyValuePair<int, string>> drags = new List<KeyValuePair<int, string>>();
		// frame -> the GameObject a finger touches (down on that frame, up on the next)
		public List<KeyValuePair<int, string>> touches = new List<KeyValuePair<int, string>>();

		public static Options Parse(string[] args)
		{
			Options o = new Options();
			for (int i = 0; i < args.Length; i += 2)
			{
				if (i + 1 == args.Length) throw new ArgumentException(args[i] == "--help" ? "" : "no value for " + args[i]);
				string value = args[i + 1];
				switch (args[i])
				{
					case "--frames": o.frames = int.Parse(value); break;
					case "--seconds": o.seconds = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "--fps": o.fps = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "--tap":
					case "--text":
					case "--drag":
					case "--touch":
						int colon = value.IndexOf(':');
						string what = colon < 0 ? "" : value.Substring(colon + 1);
						if (args[i] == "--text" && what.IndexOf('=') < 0) throw new ArgumentException("--text <frame>:<UIInput object>=<text>");
						if ((args[i] == "--drag" || args[i] == "--touch") && what.Length == 0) throw new ArgumentException(args[i] + " <frame>:<GameObject>");
						(args[i] == "--drag" ? o.drags : args[i] == "--touch" ? o.touches : o.inputs).Add(new KeyValuePair<int, string>(int.Parse(colon < 0 ? value : value.Substring(0, colon)), what));
						break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return o;
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			Options options;
			try { options = Options.Parse(args); }
			catch (Exception e)
			{
				if (e.Message.Length > 0) Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("usage: host [--frames N] [--seconds S] [--fps F] [--tap <frame>[:<GameObject>]]... [--text <frame>:<UIInput object>=<text>]... [--drag <frame>:<GameObject>[:left]]... [--touch <frame>:<GameObject>]...");
				return 2;
			}
			Console.WriteLine("[host] server " + APIConfig.serverUrl + ", save folder " + Application.persistentDataPath);
			int frames = Run(options);
			Console.WriteLine("[host] " + (PlayerLoop.QuitRequested ? "the game quit" : "stopped") + " after " + frames + " frames (" + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s)");
			return 0;
		}

		// Loads the boot scene and plays; returns the frames run.
		public static int Run(Options o)
		{
			Scenes.LoadBootScene();
			return Play(o);
		}

		// Steps frames in real time, giving each frame its input (frames counted from here), until the game quits or the limits pass;
		// after each frame the screen's new texts are printed.
		public static int Play(Options o)
		{
			float dt = 1f / o.fps;
			Stopwatch clock = Stopwatch.StartNew();
			Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
			int frame = 0;
			for (; !PlayerLoop.QuitRequested && (o.frames < 0 || frame < o.frames) && (o.seconds < 0f || frame * dt < o.seconds); frame++)
			{
				Input.SetTouches();
				Input.SetMouseButton(0, false);
				foreach (KeyValuePair<int, string> input in o.inputs)
					if (input.Key == frame) Give(input.Value);
				for (int i = 0; i < o.drags.Count; i++)
					Drag(i, frame - o.drags[i].Key, o.drags[i].Value, fingers, 6);
				for (int i = 0; i < o.touches.Count; i++)
					Drag(o.drags.Count + i, frame - o.touches[i].Key, o.touches[i].Value, fingers, 1);
				PlayerLoop.Step(dt);
				PrintScreen();
				int wait = (int)((frame + 1) * dt * 1000f - clock.ElapsedMilliseconds);
				if (wait > 0) Thread.Sleep(wait);
			}
			return frame;
		}

		// A finger down on the object's place on the screen (step 0), sideways out of the tower (to the left if the name ends in
		// ":left"), and up (step 6); a touch is down and up on the spot (steps 0 and 1).
		static void Drag(int finger, int step, string name, Dictionary<int, Vector2> fingers, int steps)
		{
			float side = name.EndsWith(":left") ? -60f : 60f;
			if (side < 0f) name = name.Substring(0, name.Length - 5);
			if (step == 0)
			{
				GameObject go = Find(name);
				if (go == null) Console.WriteLine("[host] no active GameObject " + name);
				// a brick is seen by the tower's camera, anything else by the camera that sees it or (the tutorial's hint) by the battle interface's
				else if (go.GetComponent<FSTower.FSTowerBlock>() != null) fingers[finger] = go.GetComponent<FSTower.FSTowerBlock>().GetScreenPoint();
				else
				{
					Camera camera = Seeing(go) ?? (Battle2DGui.GetInstance() != null ? Battle2DGui.GetInstance().GetOrthoCamera() : null);
					if (camera == null) Console.WriteLine("[host] no camera sees " + name);
					else fingers[finger] = camera.WorldToScreenPoint(go.transform.position);
				}
			}
			if (step < 0 || step > steps || !fingers.ContainsKey(finger)) return;
			Input.SetTouches(new Touch { fingerId = finger + 1, position = fingers[finger] + new Vector2(steps > 1 ? side * step : 0f, 0f), phase = step == 0 ? TouchPhase.Began : step == steps ? TouchPhase.Ended : TouchPhase.Moved });
		}

		// The camera that sees the object: of the cameras under its nearest parent that holds any, the front one whose culling mask
		// holds the object's layer.
		static Camera Seeing(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				Camera seeing = t.GetComponentsInChildren<Camera>().Where(c => (c.cullingMask & 1 << go.layer) != 0).OrderBy(c => c.depth).LastOrDefault();
				if (seeing != null) return seeing;
			}
			return null;
		}

		// The object of "<name or path>#<n>": the n-th active one of that name or path in hierarchy order (plain: the first).
		static GameObject Find(string what)
		{
			int hash = what.LastIndexOf('#'), n;
			if (hash < 0 || !int.TryParse(what.Substring(hash + 1), out n)) n = 1;
			else what = what.Substring(0, hash);
			List<GameObject> found = new List<GameObject>();
			foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
				if (root.parent == null) Find(root, what.Split('/'), found);
			return n >= 1 && n <= found.Count ? found[n - 1] : null;
		}

		static void Find(Transform t, string[] path, List<GameObject> found)
		{
			int i = path.Length - 1;
			Transform up = t;
			for (; i >= 0 && up != null && up.name == path[i]; i--) up = up.parent;
			if (i < 0 || i == 0 && path[0].Length == 0 && up == null) found.Add(t.gameObject);
			foreach (Transform child in t)
				if (child.gameObject.activeInHierarchy) Find(child, path, found);
		}

		static readonly Dictionary<UILabel, string> _shown = new Dictionary<UILabel, string>();
		static readonly Dictionary<UITexture, Texture> _pictures = new Dictionary<UITexture, Texture>();

		// Each active label whose text is new or changed: "[screen] <GameObject>: <text>"; each picture newly shown: its size.
		static void PrintScreen()
		{
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			{
				string text;
				if (!label.gameObject.activeInHierarchy || string.IsNullOrEmpty(label.text) || _shown.TryGetValue(label, out text) && text == label.text) continue;
				_shown[label] = label.text;
				Console.WriteLine("[screen] " + label.name + ": " + label.text.Replace("\n", " "));
			}
			foreach (UITexture picture in UnityEngine.Object.FindObjectsOfType<UITexture>())
			{
				Texture shown;
				if (!picture.gameObject.activeInHierarchy || picture.mainTexture == null || _pictures.TryGetValue(picture, out shown) && shown == picture.mainTexture) continue;
				_pictures[picture] = picture.mainTexture;
				Console.WriteLine("[screen] " + picture.name + ": a picture of " + picture.mainTexture.width + "x" + picture.mainTexture.height);
			}
		}

		static void Give(string what)
		{
			Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
			int eq = what.IndexOf('=');
			GameObject go = what.Length == 0 ? null : Find(eq < 0 ? what : what.Substring(0, eq));
			if (what.Length == 0)
			{
				Input.mousePosition = centre;
				Input.SetMouseButton(0, true);
				Input.SetTouches(new Touch { position = centre, phase = TouchPhase.Began, tapCount = 1 });
				UICamera.Click(null, centre);
			}
			else if (go == null) Console.WriteLine("[host] no active GameObject " + what);
			else if (eq < 0) UICamera.Click(go, centre);
			else go.GetComponent<UIInput>().value = what.Substring(eq + 1);
		}
	}
}
