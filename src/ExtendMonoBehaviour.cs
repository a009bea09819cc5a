using System;
using System.Collections;
using UnityEngine;

public static class ExtendMonoBehaviour
{
	// Starts the coroutine only on a live, active behaviour (Unity refuses inactive ones with an error); null otherwise.
	public static Coroutine SaftyCoroutine(this MonoBehaviour mono, IEnumerator routine)
	{
		if (mono == null || !mono.gameObject.activeInHierarchy)
			return null;
		return mono.StartCoroutine(routine);
	}

	// The same, building the routine only when it can run.
	public static Coroutine SaftyCoroutine(this MonoBehaviour mono, Func<IEnumerator> routine)
	{
		if (mono == null || !mono.gameObject.activeInHierarchy)
			return null;
		return mono.StartCoroutine(routine());
	}
}
