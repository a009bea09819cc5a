// NGUI replacement: UIPlayTween, plays the tweens of one group on its target (and its children) and
// fires onFinished when all of them are done.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public static UIPlayTween current;

	public GameObject tweenTarget;
	public int tweenGroup;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public bool includeChildren;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] int mActive;

	UITweener[] Tweens()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		return includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
	}

	public void Play(bool forward = true)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (!go.activeInHierarchy) return;
		if (playDirection == Direction.Reverse) forward = !forward;
		mActive = 0;
		foreach (UITweener tw in Tweens())
		{
			if (tw.tweenGroup != tweenGroup) continue;
			++mActive;
			if (resetOnPlay) { tw.Play(forward); tw.ResetToBeginning(); }
			tw.Play(forward);
			EventDelegate.Add(tw.onFinished, OnFinished, true);
		}
	}

	// The game's addition: stops the group's tweens where they are.
	public void Stop()
	{
		foreach (UITweener tw in Tweens()) if (tw.tweenGroup == tweenGroup) tw.enabled = false;
		mActive = 0;
	}

	void OnFinished()
	{
		if (--mActive != 0 || current != null) return;
		current = this;
		EventDelegate.Execute(onFinished);
		current = null;
	}
}
