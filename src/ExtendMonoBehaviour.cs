/*
 * Starts a coroutine only when the MonoBehaviour exists and its GameObject is active in the
 * hierarchy, and returns null otherwise; in that case the Func overload never builds the
 * enumerator.
 */
using System;
using System.Collections;
using UnityEngine;

public static class ExtendMonoBehaviour
{
	public static Coroutine SaftyCoroutine(this MonoBehaviour mono, IEnumerator routine)
	{
		if (mono == null || !mono.gameObject.activeInHierarchy)
			return null;
		return mono.StartCoroutine(routine);
	}

	public static Coroutine SaftyCoroutine(this MonoBehaviour mono, Func<IEnumerator> routine)
	{
		if (mono == null || !mono.gameObject.activeInHierarchy)
			return null;
		return mono.StartCoroutine(routine());
	}
}
