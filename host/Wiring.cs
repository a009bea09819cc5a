// What Unity's inspector sets on the scripts of a scene or prefab, set by reflection: each empty object field (public or
// [SerializeField]) gets a blank part of its type, the game's own parts are wired in turn, and shapes add what a script
// needs beyond its fields. A scene's options: how many items an array or list gets, whether parts carry a model, how deep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class Wiring
	{
		// how many items an array or list field gets
		public Func<FieldInfo, int> count = f => f.FieldType.IsArray && IsObject(f.FieldType.GetElementType()) ? 3 : 0;
		// the component types a field gets a part of (others stay empty)
		public Func<Type, bool> isPart = t => true;
		// the fields that point at an asset (a prefab, out of play) rather than at a part of the scene
		public Func<FieldInfo, bool> isAsset = f => f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
		// where a script's parts hang (its own object by default)
		public Func<Component, Transform> place = c => c.transform;
		// parts carry a model (a mesh and its renderer)
		public bool models;
		// how many levels of the game's own parts are wired in turn
		public int depth = int.MaxValue;
		// what a script holds beyond its fields (children found by name, values, the buttons the scene binds), for the type and its subtypes
		public readonly Dictionary<Type, Action<Component>> shapes = new Dictionary<Type, Action<Component>>();
		// the script that a GameObject field's object holds, by field name
		public readonly Dictionary<string, Type> scripts = new Dictionary<string, Type>();
		// fields left empty ("Type.field"): the code finds or loads what they point at
		public readonly HashSet<string> unset = new HashSet<string>();
		// the scene's scripts: a field of the scene of their type points at them
		public readonly List<Component> scene = new List<Component>();
		// a single field of the game's own type takes the part of that type made already in this build (made: cleared for each)
		public bool shareParts;
		public readonly List<Component> made = new List<Component>();

		static readonly Assembly _game = typeof(GameManager).Assembly;
		// the prefabs' objects (Resources templates, outside the scene: only the game's copies of them run)
		static readonly HashSet<GameObject> _assets = new HashSet<GameObject>();
		static int _made;

		public static bool IsObject(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;
		}

		public static bool IsAsset(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				if (_assets.Contains(t.gameObject)) return true;
			return false;
		}

		// A child object at the path under parent (each missing one made; outside the scene under an asset).
		public static GameObject Child(GameObject parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform next = parent.transform.Find(name);
				parent = next != null ? next.gameObject : New(name, parent.transform, IsAsset(parent));
			}
			return parent;
		}

		public static T Add<T>(GameObject parent, string path) where T : Component
		{
			return Child(parent, path).AddComponent<T>();
		}

		static GameObject New(string name, Transform parent, bool asset)
		{
			GameObject go = asset ? Resources.Load<GameObject>("(host parts)/" + ++_made + "/" + name) : new GameObject(name);
			if (asset) _assets.Add(go);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		// Resources' object of the path (a template outside the scene), an asset.
		public static GameObject Asset(string path)
		{
			GameObject template = Resources.Load<GameObject>(path);
			_assets.Add(template);
			return template;
		}

		// A prefab: Resources' object of the path with the script, wired (once: a prefab built already is kept).
		public Component Prefab(string path, Type script)
		{
			GameObject template = Asset(path);
			Component c = template.GetComponent(script);
			made.Clear();
			return c != null ? c : Wire(template.AddComponent(script), true, new List<Component>(), 0);
		}

		public T Prefab<T>(string path) where T : Component
		{
			return (T)Prefab(path, typeof(T));
		}

		// A child of owner with the script (a model if the scene's parts are), wired as a field's part is.
		public Component Part(Component owner, string name, Type script)
		{
			return (Component)Make(owner, null, name, script, IsAsset(owner.gameObject), new List<Component>(), 0);
		}

		// A scene object's script (or an asset's) wired; returns it.
		public T Wire<T>(T c) where T : Component
		{
			return (T)Wire(c, IsAsset(c.gameObject), new List<Component>(), 0);
		}

		Component Wire(Component c, bool asset, List<Component> chain, int level)
		{
			chain.Add(c);
			for (Type t = c.GetType(); t.Assembly == _game; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly || unset.Contains(t.Name + "." + f.Name))
						continue;
					Type ft = f.FieldType;
					object value = f.GetValue(c);
					Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
					if (et != null && (value == null || ((IList)value).Count == 0))
					{
						int n = IsObject(et) && !isPart(et) ? 0 : count(f);
						IList items = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < n; i++)
						{
							object item = IsObject(et) ? Make(c, f, f.Name + i, et, asset, chain, level) : et.IsValueType ? Activator.CreateInstance(et) : null;
							if (ft.IsArray) items[i] = item;
							else items.Add(item);
						}
						f.SetValue(c, items);
					}
					else if (et == null && (value == null || value is UnityEngine.Object && (UnityEngine.Object)value == null))
					{
						if (IsObject(ft))
							f.SetValue(c, Make(c, f, f.Name, ft, asset, chain, level, true));
						else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
							f.SetValue(c, Activator.CreateInstance(ft));
					}
				}
			chain.RemoveAt(chain.Count - 1);
			Shape(c);
			return c;
		}

		void Shape(Component c)
		{
			foreach (KeyValuePair<Type, Action<Component>> shape in shapes)
				if (shape.Key.IsInstanceOfType(c)) shape.Value(c);
		}

		// A field's part: the scene's script or one up the chain of that type, or a new child (an asset for an asset field).
		object Make(Component owner, FieldInfo f, string name, Type t, bool asset, List<Component> chain, int level, bool single = false)
		{
			if (t != typeof(GameObject) && t != typeof(Transform))
			{
				Component shared = (asset ? null : scene.Find(s => s != null && t.IsInstanceOfType(s))) ?? chain.Find(t.IsInstanceOfType)
					?? (shareParts && single ? made.Find(t.IsInstanceOfType) : null);
				if (shared != null || !isPart(t)) return shared;
			}
			bool prefab = f != null && isAsset(f);
			GameObject go = New(char.ToUpperInvariant(name[0]) + name.Substring(1), prefab ? null : place(owner), asset || prefab);
			if (models)
			{
				go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
				go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[24] };
			}
			Type script;
			if (f != null && scripts.TryGetValue(f.Name, out script))
				Part(go, script, asset || prefab, chain, level);
			if (t == typeof(GameObject)) return go;
			if (t == typeof(Transform)) return go.transform;
			return Part(go, t, asset || prefab, chain, level);
		}

		Component Part(GameObject go, Type t, bool asset, List<Component> chain, int level)
		{
			Component part = go.GetComponent(t) ?? go.AddComponent(t);
			if (shareParts && t.Assembly == _game)
				made.Add(part);
			if (t.Assembly == _game && level + 1 < depth)
				return Wire(part, asset, chain, level + 1);
			Shape(part);
			return part;
		}

		public static T Collider<T>(T c) where T : Component
		{
			if (c.GetComponent<Collider>() == null) c.gameObject.AddComponent<BoxCollider>();
			return c;
		}

		// Buttons the scene binds to the script's methods ("button:Method"): an NGUI click on the field's object (or on the child
		// at that path; "" the script's own) calls the method, a toggle's change does; a method the script does not have is skipped.
		public static void Taps(Component script, params string[] taps)
		{
			foreach (string tap in taps)
			{
				string[] p = tap.Split(':');
				if (script.GetType().GetMethod(p[1], Type.EmptyTypes) == null) continue;
				FieldInfo f = p[0].Length > 0 ? script.GetType().GetField(p[0]) : null;
				object part = f != null ? f.GetValue(script) : null;
				GameObject go = p[0].Length == 0 ? script.gameObject : part is Component ? ((Component)part).gameObject : part as GameObject ?? Wiring.Child(script.gameObject, char.ToUpperInvariant(p[0][0]) + p[0].Substring(1));
				EventDelegate call = new EventDelegate((MonoBehaviour)script, p[1]);
				if (go.GetComponent<UIToggle>() != null)
					go.GetComponent<UIToggle>().onChange.Add(call);
				else
					Collider(go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>()).onClick.Add(call);
			}
		}

		// A tween player whose group ends at once (as the scene's short tweens do) and then calls method on target.
		public static void Tween(UIPlayTween player, MonoBehaviour target, string method)
		{
			TweenAlpha tween = player.gameObject.AddComponent<TweenAlpha>();
			tween.duration = 0.05f;
			tween.enabled = false;
			player.onFinished.Add(new EventDelegate(target, method));
		}
	}
}
