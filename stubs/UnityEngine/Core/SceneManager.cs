// Stand-in for UnityEngine.SceneManagement: scenes are not written; LoadScene clears the scene's objects and raises sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string _name;
		internal int _index;

		public string name { get { return _name; } }
		public int buildIndex { get { return _index; } }
		public bool isLoaded { get { return _name != null; } }
		public bool IsValid() { return _name != null; }
	}

	public static class SceneManager
	{
		static readonly List<string> _names = new List<string>();
		static Scene _active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return _active; }

		// Takes effect at the end of the current frame, as in Unity.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			PlayerLoop.RunAtEndOfFrame(() => Load(sceneName, mode));
		}

		// Completes on a later frame than the one that asks for it.
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			int frame = Time.frameCount;
			Action check = null;
			check = () =>
			{
				if (Time.frameCount <= frame || !op.allowSceneActivation) { op.progress = 0.9f; PlayerLoop.RunAtEndOfFrame(check); return; }
				Load(sceneName, mode);
				op.Complete();
			};
			PlayerLoop.RunAtEndOfFrame(check);
			return op;
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) PlayerLoop.DestroySceneObjects();
			// Any scene name is accepted, and a new one takes the next index in load order. Unity
			// loads only scenes in the build settings and takes their indices from there.
			int index = _names.IndexOf(sceneName);
			if (index < 0) { _names.Add(sceneName); index = _names.Count - 1; }
			Scene scene = new Scene { _name = sceneName, _index = index };
			if (mode == LoadSceneMode.Single)
			{
				_active = scene;
				Time.LevelLoaded();
			}
			Action<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null) handler(scene, mode);
		}

		internal static void Reset() { _active = new Scene(); }
	}
}
