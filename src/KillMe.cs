/*
 * Destroys its own game object once the enemy spawn effect duration has passed after each enable;
 * disabling cancels the pending destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillMe : MonoBehaviour
{
	IEnumerator corObject;

	void OnEnable()
	{
		corObject = killMe();
		StartCoroutine( corObject );
	}

	void OnDisable()
	{
		StopCoroutine( corObject );
	}

	IEnumerator killMe()
	{
		yield return new WaitForSeconds( AnimationTime.SpawnEnemyEffectDuration );
		DestroyObject( gameObject );
	}
}
