/*
 * Relays a callback each frame while its tween runs, and once more on the frame it is seen
 * complete. It then removes itself once the tween completes or is destroyed. Follow must be called
 * before its first LateUpdate.
 */
using UnityEngine;

public class MHTweenObject : MonoBehaviour
{
	private GoTween _tween;
	private SimpleCallback _onUpdate;

	public void Follow(GoTween tween, SimpleCallback onUpdate)
	{
		_tween = tween;
		_onUpdate = onUpdate;
	}

	void LateUpdate()
	{
		if (_tween.state == GoTweenState.Running || _tween.state == GoTweenState.Complete)
			_onUpdate.SendCallback();
		if (_tween.state == GoTweenState.Complete || _tween.state == GoTweenState.Destroyed)
			Destroy(this);
	}
}
