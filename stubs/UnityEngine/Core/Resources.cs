// Stand-in for UnityEngine.Resources: files under a Resources folder (UNITY_RESOURCES, else ./Resources);
// a missing prefab comes back as a blank GameObject template of that name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		static string Root
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
				return string.IsNullOrEmpty(root) ? Path.Combine(Directory.GetCurrentDirectory(), "Resources") : root;
			}
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (_loaded.TryGetValue(key, out asset) && asset) return asset;
			asset = LoadFile(path, systemTypeInstance) ?? Blank(path, systemTypeInstance);
			if (asset != null) _loaded[key] = asset;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir))
				{
					Object asset = LoadFile(Path.Combine(path, Path.GetFileNameWithoutExtension(file)), systemTypeInstance);
					if (asset != null) found.Add(asset);
				}
			return found.ToArray();
		}

		/// <summary>
		/// Frees nothing, and the operation is already complete when it is returned. Unity's call
		/// actually unloads unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		/// <summary>
		/// Empty body: nothing is unloaded, and the asset stays cached in _loaded. Unity frees the
		/// asset's loaded data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		static Object LoadFile(string path, Type type)
		{
			// Only text assets are read from disk. A load asking for a texture, sprite or audio
			// clip never finds a file here, where Unity would load that asset.
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in TextExtensions)
			{
				string file = Path.Combine(Root, path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			return null;
		}

		// A prefab that is not on disk: a blank GameObject template (with the asked component), outside the scene.
		static Object Blank(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (typeof(Component).IsAssignableFrom(type))
			{
				// as in Unity, a component load gives that component of the prefab (the one GameObject template of the path)
				GameObject template = (GameObject)Load(path, typeof(GameObject));
				return template.GetComponent(type) ?? (type.IsAbstract ? null : template.AddComponent(type));
			}
			if (type == typeof(Object)) return Load(path, typeof(GameObject));
			if (type == typeof(GameObject)) return new GameObject(name, false, typeof(Transform));
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				return so;
			}
			return null;
		}

		internal static void Reset() { _loaded.Clear(); }
	}
}
