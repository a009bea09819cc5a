// NGUI replacement: NGUITools, the object helpers (children, components, layers, colliders).
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(go, parent);
		return go;
	}

	// Instantiates the prefab under the parent, at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	// The component on the object or the nearest of its parents, active or not.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component { return trans != null ? FindInParents<T>(trans.gameObject) : null; }

	// Detaches and destroys all children, so the parent is empty at once.
	public static void DestroyChildren(Transform t)
	{
		// This always calls Destroy, even outside play mode, where NGUI calls DestroyImmediate.
		while (t.childCount != 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// compatibilityMode is ignored here, while NGUI also activates the children when none of them
	/// is active.
	/// </summary>
	public static void SetActive(GameObject go, bool state, bool compatibilityMode) { if (go != null) go.SetActive(state); }

	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	// Fits the object's box collider to its widget (or to the widgets below it).
	public static void UpdateWidgetCollider(GameObject go)
	{
		BoxCollider box = go != null ? go.GetComponent<BoxCollider>() : null;
		if (box == null) return;
		UIWidget w = go.GetComponent<UIWidget>();
		Bounds b;
		if (w != null)
		{
			Vector3[] c = w.localCorners;
			b = new Bounds(Vector3.Lerp(c[0], c[2], 0.5f), c[2] - c[0]);
		}
		else b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, false);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}
}
