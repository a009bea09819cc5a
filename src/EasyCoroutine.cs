/*
 * Runs one routine on a component added to a host GameObject and removes that component when the
 * routine ends. StopAllCoroutine halts such helpers and EasyTimer components on an object, or
 * optionally on its whole subtree including inactive children.
 */
using System.Collections;
using UnityEngine;

public class EasyCoroutine : MonoBehaviour
{
	private IEnumerator _routine;

	public static EasyCoroutine External(GameObject host)
	{
		return host.AddComponent<EasyCoroutine>();
	}

	public EasyCoroutine SetOnce(IEnumerator routine)
	{
		_routine = routine;
		return this;
	}

	public Coroutine Call()
	{
		return StartCoroutine(_Run());
	}

	private IEnumerator _Run()
	{
		yield return StartCoroutine(_routine);
		// Waiting on the nested coroutine first means the helper is removed only after the routine
		// has run to its end.
		Destroy(this);
	}

	public static void StopAllCoroutine(GameObject go, bool includeChildren, bool isDestroy = false)
	{
		MonoBehaviour[] helpers = includeChildren ? go.GetComponentsInChildren<MonoBehaviour>(true) : go.GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour helper in helpers)
		{
			EasyTimer timer = helper as EasyTimer;
			if (timer == null && !(helper is EasyCoroutine))
				continue;
			helper.StopAllCoroutines();
			// Timers are only stopped unless isDestroy is set, while EasyCoroutine helpers are
			// always destroyed.
			if (timer != null && !isDestroy)
				continue;
			if (timer != null)
				timer.isRemoved = true;
			Destroy(helper);
		}
	}
}
