/*
 * Runs one callback after a delay on a coroutine, then destroys the GameObject that hosts the
 * helper.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineHelper : MonoBehaviour
{
    public void AddAction(Action action, float delay)
    {
        StartCoroutine(WaitAMoment(delay, action));
    }

    private IEnumerator WaitAMoment(float time, Action action)
    {
        // Always waits one frame first, even when the delay is zero or negative.
        yield return 1;
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
        }
        action();
        yield return 0;
        Destroy(gameObject);
    }
}
