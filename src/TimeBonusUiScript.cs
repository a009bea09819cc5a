/*
 * Shows a time bonus label that pops in at a start point and, on request, flies to a target and
 * reports arrival. Init resets any flight, stores the target and callback, places the label at
 * zero scale, sets its text and activates it; Move then starts a single flight whose completion
 * clears the tween and sends the callback. Disabling the object destroys a flight in progress.
 */
using UnityEngine;

using GoEase = GoEaseType;

public class TimeBonusUiScript : MonoBehaviour
{
    public UILabel timeText;

    private Vector3 _target;
    private SimpleCallback _callback;
    private GoTween _moveTween;

    public void Init(float time, Vector3 startPos, Vector3 targetPos, SimpleCallback callback)
    {
        _Stop();
        _target = targetPos;
        _callback = callback;
        transform.position = startPos;
        transform.localScale = Vector3.zero;
        Go.to(transform, 0.3f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEase.BackOut));
        UpdateTime(time);
        gameObject.SetActive(true);
    }

    public void Move()
    {
        // A second Move during a flight is ignored, so the callback is sent once per flight.
        if (_moveTween != null)
        {
            return;
        }
        _moveTween = Go.to(transform, 0.4f, new GoTweenConfig().position(_target).setEaseType(GoEase.CubicIn));
        _moveTween.setOnCompleteHandler(c =>
        {
            _moveTween = null;
            if (_callback != null)
            {
                _callback.SendCallback();
            }
        });
    }

    public void UpdateTime(float time)
    {
        // Whole numbers drop the decimal: 3 gives "+3s", while 2.5 gives 25 % 10 = 5 and so
        // "+2.5s".
        if ((time * 10f) % 10 == 0)
        {
            timeText.text = "+" + time + "s";
        }
        else
        {
            timeText.text = "+" + time.ToString("0.0") + "s";
        }
    }

    private void OnDisable()
    {
        _Stop();
    }

    private void _Stop()
    {
        if (_moveTween != null)
        {
            _moveTween.destroy();
            _moveTween = null;
        }
    }
}
