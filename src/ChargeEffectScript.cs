using UnityEngine;

// A pooled charge particle (Battle2DGui.ShowChargeEffect, ShowHealEffect, ShowBuffEffect...): bursts out of a merge
// along dir, is drawn to its target and lands there at the end of its flight time; the callback runs on landing and
// the effect goes back to its pool (0-4 the attributes, 5 heal, 6 buff) once its trail has faded.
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

    // speed: of the burst; homing: pull towards the target; drag (< 0) slows the burst; duration: flight time.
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
        // more bricks in the merge, a bigger trail
        transform.localScale = Vector3.one * Mathf.Clamp(0.5f + 0.25f * count, 0.5f, 2f);
    }

    // The same flight towards a moving target (a brick of the tower); followTarget keeps reading its position.
    public void Init(int type, Vector3 start, Transform target, Vector3 dir, float speed, float homing, float drag, float duration, int count, float endDelay, bool followTarget, SimpleCallback callback)
    {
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
        _velocity += _velocity * _drag * dt + (_end - _free).normalized * _homing * dt;
        _free += _velocity * dt;
        float progress = Mathf.Clamp01(_time / _duration);
        transform.position = Vector3.Lerp(_free, _end, progress * progress);
        if (progress >= 1f)
        {
            _isArrived = true;
            _time = 0f;
            if (_callback != null)
            {
                _callback.SendCallback();
            }
        }
    }
}
