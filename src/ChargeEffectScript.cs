/*
 * Moves a charge effect toward an end point. A free point flies with its own velocity, drag and
 * homing pull, while the drawn position blends from that point to the end and reaches the end at
 * the set duration. On arrival the callback fires once, and after endDelay seconds the battle GUI
 * is asked to disable the effect.
 */
using UnityEngine;

public class ChargeEffectScript : MonoBehaviour
{
    private int _type;
    private Vector3 _end;
    private Transform _target;
    private Vector3 _free;
    private Vector3 _velocity;
    private float _homing;
    private float _drag;
    private float _duration;
    private float _endDelay;
    private float _time;
    private bool _isArrived;
    private SimpleCallback _callback;

    // drag < 0 slows the burst
    public void Init(int type, Vector3 start, Vector3 end, Vector3 dir, float speed, float homing, float drag, float duration, int count, float endDelay, SimpleCallback callback)
    {
        _type = type;
        _end = end;
        _target = null;
        _free = start;
        _velocity = dir * speed;
        _homing = homing;
        _drag = drag;
        _duration = duration;
        _endDelay = endDelay;
        _callback = callback;
        _time = 0f;
        _isArrived = false;
        transform.position = start;
        // Size grows with count as 0.5 + 0.25 × count, clamped to the range 0.5 to 2, so count 2
        // gives 1 and count 6 gives 2.
        transform.localScale = Vector3.one * Mathf.Clamp(0.5f + 0.25f * count, 0.5f, 2f);
    }

    public void Init(int type, Vector3 start, Transform target, Vector3 dir, float speed, float homing, float drag, float duration, int count, float endDelay, bool followTarget, SimpleCallback callback)
    {
        // The end is the target's position at this moment; only with followTarget does Update keep
        // chasing the target.
        Init(type, start, target.position, dir, speed, homing, drag, duration, count, endDelay, callback);
        if (followTarget)
        {
            _target = target;
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        _time += dt;
        if (_isArrived)
        {
            if (_time >= _endDelay)
            {
                BaseSingleton<Battle2DGui>.GetInstance().DisableChargeEffect(_type, gameObject);
            }
            return;
        }
        if (_target != null)
        {
            _end = _target.position;
        }
        // For example, velocity (10,0,0) with drag −1 and dt 0.1 loses (1,0,0), and homing then
        // adds its pull toward the end.
        _velocity += _velocity * _drag * dt + (_end - _free).normalized * _homing * dt;
        _free += _velocity * dt;
        float progress = Mathf.Clamp01(_time / _duration);
        // Squaring progress keeps early frames near the free path and pulls the effect harder
        // toward the end late in the move.
        transform.position = Vector3.Lerp(_free, _end, progress * progress);
        if (progress >= 1f)
        {
            _isArrived = true;
            // The timer restarts so that endDelay is measured from the moment of arrival.
            _time = 0f;
            if (_callback != null)
            {
                _callback.SendCallback();
            }
        }
    }
}
