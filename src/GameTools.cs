/*
 * Gathers static helpers for callbacks, vector shorthands, delayed actions, parenting prefab
 * instances, layer and sort order propagation, tweens, hex colors and server time checks. Delays
 * run either on a fresh CoroutineHelper object or as coroutines on a given host behaviour.
 */
using System;
using System.Collections;
using UnityEngine;

public static class GameTools
{
	public static SimpleCallback CreateCallback(Action action)
	{
		return new SimpleCallback(action);
	}

	public static Vector3 V3(float x, float y, float z = 0f)
	{
		return new Vector3(x, y, z);
	}

	public static Vector3 V3(float v)
	{
		return new Vector3(v, v, v);
	}

	public static Vector2 V2(float x, float y)
	{
		return new Vector2(x, y);
	}

	public static CoroutineHelper DoAction(Action action, float duration = 0f)
	{
		// Each call creates a new scene object named CoroutineHelper to carry the action.
		GameObject go = new GameObject("CoroutineHelper");
		CoroutineHelper helper = go.AddComponent<CoroutineHelper>();
		helper.AddAction(action, duration);
		return helper;
	}

	public static void DelayAction(MonoBehaviour host, Action action, float delay)
	{
		// The coroutine runs on host, so it stops if host is disabled or destroyed before the
		// delay ends.
		host.StartCoroutine(_Delay(action, new WaitForSeconds(delay)));
	}

	public static void DelayAction(MonoBehaviour host, Action action, WaitForSeconds wait)
	{
		host.StartCoroutine(_Delay(action, wait));
	}

	private static IEnumerator _Delay(Action action, WaitForSeconds wait)
	{
		yield return wait;
		action();
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab, bool keepLocalTransform = false)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		Transform t = go.transform;
		// Parenting with worldPositionStays false keeps the prefab's local values. Unless
		// keepLocalTransform is set, they are then reset to origin, identity and unit scale.
		t.SetParent(parent.transform, false);
		if (!keepLocalTransform)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		// Only the root object takes the parent's layer; use SetLayerRecursively for children.
		go.layer = parent.layer;
		return go;
	}

	public static GameObject AddChildRect(GameObject parent, GameObject prefab, bool keepLocalTransform = false)
	{
		return AddChild(parent, prefab, keepLocalTransform);
	}

	public static void AddExistingObjChild(GameObject parent, GameObject child)
	{
		Transform t = child.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		child.layer = parent.layer;
	}

	public static void SetLayerRecursively(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		for (int i = 0; i < t.childCount; i++)
			SetLayerRecursively(t.GetChild(i), layer);
	}

	public static void SetSortOrderRecursively(Transform t, int sortingOrder)
	{
		// The true argument includes inactive children, so hidden renderers and panels get the
		// order too.
		foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
			r.sortingOrder = sortingOrder;
		foreach (UIPanel p in t.GetComponentsInChildren<UIPanel>(true))
			p.sortingOrder = sortingOrder;
	}

	// isShowStatusBar always reads false
	public static int GetStatusBarHeight()
	{
		return 0;
	}

	public static string ToMD5(string text)
	{
		return text.ToMD5();
	}

	public static void TweenAlpha(GameObject go, float from, float to, float duration, UITweener.Method method, Action callback)
	{
		// Begin starts from the current alpha, so from is overwritten afterward; Set replaces any
		// earlier onFinished handlers.
		global::TweenAlpha tween = global::TweenAlpha.Begin(go, duration, to);
		tween.from = from;
		tween.method = method;
		EventDelegate.Set(tween.onFinished, () =>
		{
			if (callback != null)
				callback();
		});
	}

	public static Color ColorFromHex(string hex)
	{
		// Expects RRGGBB or RRGGBBAA with an optional leading #; for example, #FF8000 gives
		// (255,128,0,255). Fewer than six digits throw from Substring.
		hex = hex.TrimStart('#');
		byte a = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) : (byte)255;
		return new Color32(Convert.ToByte(hex.Substring(0, 2), 16), Convert.ToByte(hex.Substring(2, 2), 16), Convert.ToByte(hex.Substring(4, 2), 16), a);
	}

	public static long GetCurrentTimeStamp()
	{
		return ServerTime.getCurrentTimeStamp();
	}

	// start and end are already in the player's time zone
	public static bool CheckWithInDateTime(long start, long end)
	{
		// LocalTimezone is in hours and is turned into seconds, so 8 becomes 28800. The window
		// includes start and excludes end.
		long now = ServerTime.getCurrentTimeStamp(ServerTime.LocalTimezone * 60L * 60L);
		return now >= start && now < end;
	}

	// bundle materials carry a copy of their shader
	public static void ApplyShader(Material material)
	{
		// Finding by name swaps in the shader of that name available at runtime.
		material.shader = Shader.Find(material.shader.name);
	}
}
