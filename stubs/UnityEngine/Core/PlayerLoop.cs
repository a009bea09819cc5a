// Stand-in for Unity's player loop: the scene's objects, script messages, coroutines, Invoke and end-of-frame Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal sealed class MessageTable
		{
			public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
		}

		sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public double Time;
			public float Rate;
			public bool Cancelled;
		}

		enum Phase { Update, FixedUpdate, EndOfFrame }

		internal static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<Action> _endOfFrameTasks = new List<Action>();
		static readonly Dictionary<Type, MessageTable> _tables = new Dictionary<Type, MessageTable>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static bool QuitRequested { get; internal set; }

		// Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, then Destroy.
		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			_behaviours.RemoveAll(mb => mb._destroyed);
			while (Time.NextFixedStep())
			{
				Each(m => m.FixedUpdate);
				Resume(Phase.FixedUpdate);
			}
			Time.EndFixedSteps();
			Each(m => m.Update);
			RunInvokes();
			Resume(Phase.Update);
			Each(m => m.LateUpdate);
			Resume(Phase.EndOfFrame);
			// Queued Destroy calls take effect only here, after LateUpdate and the
			// WaitForEndOfFrame coroutines. Unity carries them out after the Update loop and
			// before rendering, and WaitForEndOfFrame resumes only after rendering.
			FlushDestroyQueue();
			Action[] tasks = _endOfFrameTasks.ToArray();
			_endOfFrameTasks.Clear();
			foreach (Action task in tasks) task();
			FlushDestroyQueue();
			Input.EndFrame();
		}

		// Destroys every object (OnDestroy only) and resets time and input, for tests.
		public static void Reset()
		{
			// OnDestroy may create objects (a singleton asked for again): destroy until none is left
			for (int count = -1; count != _objects.Count; )
			{
				count = _objects.Count;
				foreach (GameObject go in _objects.ToArray())
					if (!go._destroyed && go._transform._parent == null) DestroyNow(go, false);
			}
			_objects.Clear();
			_behaviours.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroyQueue.Clear();
			_endOfFrameTasks.Clear();
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			SceneManagement.SceneManager.Reset();
		}

		// For the host: the application went to the background (or came back), or lost (or got) focus.
		public static void SetPaused(bool paused) { SendToAll(m => m.OnApplicationPause, new object[] { paused }); }
		public static void SetFocus(bool focused) { SendToAll(m => m.OnApplicationFocus, new object[] { focused }); }

		internal static void RunAtEndOfFrame(Action task) { _endOfFrameTasks.Add(task); }

		static bool IsRunning(MonoBehaviour mb)
		{
			return !mb._destroyed && mb._awoken && mb.enabled && mb._gameObject._inScene && mb._gameObject.activeInHierarchy;
		}

		static void Each(Func<MessageTable, MethodInfo> pick)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (!IsRunning(mb)) continue;
				if (!mb._started)
				{
					mb._started = true;
					Call(mb, Messages(mb).Start, null);
					if (!IsRunning(mb)) continue;
				}
				Call(mb, pick(Messages(mb)), null);
			}
		}

		internal static MessageTable Messages(MonoBehaviour mb)
		{
			Type type = mb.GetType();
			MessageTable table;
			if (_tables.TryGetValue(type, out table)) return table;
			table = new MessageTable();
			foreach (FieldInfo f in typeof(MessageTable).GetFields())
			{
				int count = f.Name == "OnApplicationPause" || f.Name == "OnApplicationFocus" ? 1 : 0;
				MethodInfo m = FindMethod(type, f.Name, count == 1);
				f.SetValue(table, m != null && m.GetParameters().Length == count ? m : null);
			}
			_tables[type] = table;
			return table;
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();

		// The most derived method of that name, public or private, with no parameter (or one, when oneParameter); found once a type.
		internal static MethodInfo FindMethod(Type type, string name, bool oneParameter)
		{
			MethodInfo found;
			if (!_methods.TryGetValue((type, name, oneParameter), out found))
				_methods[(type, name, oneParameter)] = found = _FindMethod(type, name, oneParameter);
			return found;
		}

		static MethodInfo _FindMethod(Type type, string name, bool oneParameter)
		{
			MethodInfo other = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int count = m.GetParameters().Length;
					if (count == (oneParameter ? 1 : 0)) return m;
					if (count <= 1 && other == null) other = m;
				}
			}
			return other;
		}

		internal static void Call(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			if (method == null) return;
			if (args == null && method.GetParameters().Length == 1) args = new object[] { null };
			if (args != null && method.GetParameters().Length == 0) args = null;
			try
			{
				IEnumerator routine = method.Invoke(mb, args) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
		}

		// --- scene membership and activation ---

		internal static void EnterScene(GameObject go)
		{
			go._inScene = true;
			_objects.Add(go);
			foreach (Component c in go._components)
				if (c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
			foreach (Transform child in go._transform._children) EnterScene(child._gameObject);
		}

		// A component added to a scene object: Awake and OnEnable if the object is active.
		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			_behaviours.Add(mb);
			if (mb._gameObject.activeInHierarchy) Wake(mb);
		}

		// Awake (once), then OnEnable if it is still enabled and active.
		static void Wake(MonoBehaviour mb)
		{
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, Messages(mb).Awake, null);
			}
			if (mb.enabled && !mb._destroyed && mb._gameObject.activeInHierarchy) Call(mb, Messages(mb).OnEnable, null);
		}

		// go has just become active in the hierarchy.
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed || !go.activeInHierarchy) continue;
				Wake(mb);
			}
			foreach (Transform child in go._transform._children.ToArray())
				if (child._gameObject._activeSelf && go.activeInHierarchy) Activate(child._gameObject);
		}

		// go has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed || !mb._awoken) continue;
				StopCoroutines(co => co._owner == mb);
				if (mb.enabled) Call(mb, Messages(mb).OnDisable, null);
			}
			foreach (Transform child in go._transform._children.ToArray())
				if (child._gameObject._activeSelf) Deactivate(child._gameObject);
		}

		// --- destruction ---

		internal static void ScheduleDestroy(Object obj, float delay) { _destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time._time + delay)); }

		static void FlushDestroyQueue()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<KeyValuePair<Object, double>> due = _destroyQueue.FindAll(e => e.Value <= Time._time);
				if (due.Count == 0) return;
				_destroyQueue.RemoveAll(e => e.Value <= Time._time);
				foreach (KeyValuePair<Object, double> e in due) DestroyNow(e.Key);
			}
		}

		internal static void DestroyNow(Object obj) { DestroyNow(obj, true); }

		static void DestroyNow(Object obj, bool disable)
		{
			if (obj._destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (disable && go._inScene && go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
				go._transform._parent = null;
				return;
			}
			Component c = obj as Component;
			if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Finish(mb, disable && mb.enabled && c._gameObject._inScene && c._gameObject.activeInHierarchy);
				c._destroyed = true;
				c._gameObject._components.Remove(c);
				return;
			}
			obj._destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				if (c is MonoBehaviour) Finish((MonoBehaviour)c, false);
				c._destroyed = true;
			}
			foreach (Transform child in go._transform._children.ToArray()) DestroyTree(child._gameObject);
			go._destroyed = true;
			_objects.Remove(go);
		}

		static void Finish(MonoBehaviour mb, bool disable)
		{
			if (mb._destroyed) return;
			StopCoroutines(co => co._owner == mb);
			CancelInvokes(mb, null);
			if (!mb._awoken) return;
			if (disable) Call(mb, Messages(mb).OnDisable, null);
			Call(mb, Messages(mb).OnDestroy, null);
			StopCoroutines(co => co._owner == mb);
		}

		// Destroys every scene object that DontDestroyOnLoad does not keep (LoadScene, Single mode).
		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && go._transform._parent == null && !go._dontDestroyOnLoad) DestroyNow(go);
		}

		// --- application messages ---

		internal static void SendToAll(Func<MessageTable, MethodInfo> pick, object[] args)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (IsRunning(mb)) Call(mb, pick(Messages(mb)), args);
		}

		internal static bool SendMessage(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, value != null);
				if (m == null) continue;
				received = true;
				Call(mb, m, new object[] { value });
			}
			return received;
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c._owner = owner;
			c._routine = routine;
			c._methodName = methodName;
			c._stack.Push(routine);
			_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c._done)
			{
				IEnumerator top = c._stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); End(c); return; }
				if (c._done) return;
				if (!moved)
				{
					c._stack.Pop();
					if (c._stack.Count == 0) { End(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c._stack.Push((IEnumerator)y); continue; }
				c._wait = y;
				c._yieldFrame = Time.frameCount;
				if (y is WaitForSeconds) c._resumeAt = Time._time + ((WaitForSeconds)y)._seconds;
				return;
			}
		}

		static void End(Coroutine c)
		{
			c._done = true;
			_coroutines.Remove(c);
			foreach (Coroutine waiter in _coroutines.ToArray())
				if (!waiter._done && waiter._wait == c) Advance(waiter);
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in _coroutines.FindAll(match)) c._done = true;
			_coroutines.RemoveAll(match);
		}

		static void Resume(Phase phase)
		{
			foreach (Coroutine c in _coroutines.ToArray())
				if (!c._done && Ready(c, phase)) Advance(c);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c._wait;
			if (phase == Phase.EndOfFrame) return w is WaitForEndOfFrame;
			if (phase == Phase.FixedUpdate) return w is WaitForFixedUpdate;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			if (w is Coroutine) return ((Coroutine)w)._done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			if (c._yieldFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time._time >= c._resumeAt;
			return true;
		}

		// --- Invoke ---

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			_invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time._time + time, Rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (Invocation i in _invokes)
				if (i.Owner == owner && (method == null || i.Method == method)) i.Cancelled = true;
			_invokes.RemoveAll(i => i.Cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return _invokes.Exists(i => !i.Cancelled && i.Owner == owner && (method == null || i.Method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in _invokes.ToArray())
			{
				if (i.Cancelled || i.Owner._destroyed) { i.Cancelled = true; continue; }
				if (Time._time < i.Time) continue;
				if (i.Rate > 0f) i.Time += i.Rate;
				else i.Cancelled = true;
				MethodInfo m = FindMethod(i.Owner.GetType(), i.Method, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
				else Call(i.Owner, m, null);
			}
			_invokes.RemoveAll(i => i.Cancelled);
		}
	}
}
