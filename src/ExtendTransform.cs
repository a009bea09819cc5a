/*
 * Transform shortcuts: SetActive forwards to the GameObject, and PathChild follows names one Find
 * at a time, returning null once a step misses and the start transform for an empty path.
 * PathComponent then fetches a component from that result, or null.
 */
using UnityEngine;

public static class ExtendTransform
{
	public static void SetActive(this Transform transform, bool active)
	{
		transform.gameObject.SetActive(active);
	}

	public static Transform PathChild(this Transform transform, params string[] path)
	{
		for (int i = 0; i < path.Length && transform != null; i++)
			transform = transform.Find(path[i]);
		return transform;
	}

	public static T PathComponent<T>(this Transform transform, params string[] path) where T : Component
	{
		Transform child = PathChild(transform, path);
		return child == null ? null : child.GetComponent<T>();
	}
}
