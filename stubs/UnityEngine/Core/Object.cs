// Stand-in for UnityEngine.Object: identity, "destroyed equals null", Instantiate, Destroy, DontDestroyOnLoad, Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int _nextInstanceId;
		[NonSerialized] internal int _instanceId;
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] string _name = "";

		public Object() { _instanceId = ++_nextInstanceId; }

		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return _instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o._destroyed; }
		// A destroyed object equals null, but two destroyed objects are still different objects.
		public static bool operator ==(Object x, Object y)
		{
			if ((object)x == null) return IsNull(y);
			if ((object)y == null) return x._destroyed;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && _destroyed; }
		public override int GetHashCode() { return _instanceId; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so the object is destroyed either way. Unity instead
		/// refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (IsNull(go)) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go._dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop._objects)
			{
				if (go._destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go._components)
					if (!c._destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
		public static Object Instantiate(Object original) { return Clone(original, null, true, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
			{
				Object copy = NewInstance(original.GetType()) as Object;
				if (copy._instanceId == 0) copy._instanceId = ++_nextInstanceId;
				CopyFields(original, copy, original.GetType(), map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<Component> originals = new List<Component>();
			GameObject root = CloneTree(source, map, originals);
			foreach (Component c in originals) CopyFields(c, map[c], c.GetType(), map, 0);
			root.name = source.name + "(Clone)";
			Transform t = root.transform;
			if (parent == null || worldStays)
			{
				t._localPosition = source.transform.position;
				t._localRotation = source.transform.rotation;
			}
			if (parent != null) t.SetParent(parent, worldStays);
			if (setPose) { t.position = position; t.rotation = rotation; }
			PlayerLoop.EnterScene(root);
			if (root.activeInHierarchy) PlayerLoop.Activate(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> originals)
		{
			GameObject go = new GameObject(src.name, false, src.transform.GetType());
			go.tag = src.tag;
			go.layer = src.layer;
			go._activeSelf = src._activeSelf;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			map[src.transform] = go.transform;
			originals.Add(src.transform);
			foreach (Component c in src._components)
			{
				if (c is Transform) continue;
				map[c] = go.Attach(c.GetType());
				originals.Add(c);
			}
			foreach (Transform child in src.transform._children)
			{
				GameObject copy = CloneTree(child.gameObject, map, originals);
				copy.transform._parent = go.transform;
				go.transform._children.Add(copy.transform);
			}
			return go;
		}

		internal static object NewInstance(Type type)
		{
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		// Engine and plug-in stand-ins keep their state in plain fields, so all of them are copied; the game's
		// own classes follow Unity's serialization (public or [SerializeField], not [NonSerialized]).
		static bool IsEngineType(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm == "UnityEngine" || asm == "Plugins";
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return UserSerializable(t);
		}

		static bool UserSerializable(Type t)
		{
			return t.IsSerializable && !t.IsInterface && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !t.FullName.StartsWith("System.");
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if ((object)o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type vt = value.GetType();
			if (vt.IsValueType || vt == typeof(string)) return value;
			if (vt.IsArray && vt.GetArrayRank() == 1)
			{
				Array src = (Array)value, copy = Array.CreateInstance(vt.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) copy.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return vt.GetConstructor(new Type[] { typeof(IDictionary<,>).MakeGenericType(vt.GetGenericArguments()) }).Invoke(new object[] { value });
			// Nested serializable objects are deep-copied only seven levels down. Past that,
			// CopyValue hands back the same instance, so the clone and the original share it.
			// Unity never shares a plain serialized class instance between an object and its
			// clone.
			if (depth < 7 && UserSerializable(vt))
			{
				object copy = NewInstance(vt);
				CopyFields(value, copy, vt, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
