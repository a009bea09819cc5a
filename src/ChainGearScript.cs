/*
 * Spins this object about its local z axis on every physics step. Accelerate sets a forward push,
 * and friction slows the gear again once that push expires.
 */
using UnityEngine;

public class ChainGearScript : MonoBehaviour
{
    public bool isClockwise = true;

    public float GEAR_MAX_SPEED = 20f;
    public float GEAR_MIN_SPEED = 0.5f;
    public float FRICTION = -4f;

    private float _displacement = 0;

    private float _currentVelocity = 0;
    private float _currentAcceleration = 0;

    private float _applyForceTime;

    #region Unity lifecycle

    void Start()
    {
        _currentVelocity = 0;
        _currentAcceleration = 0;
    }

    void FixedUpdate()
    {
        // A push from Accelerate lasts 0.1 seconds of level time. After that, friction takes over,
        // so calling it again and again keeps the gear speeding up.
        if (Time.timeSinceLevelLoad - _applyForceTime >= 0.1f)
        {
            _currentAcceleration = FRICTION;
        }

        _displacement = _currentVelocity * Time.fixedDeltaTime + 0.5f * _currentAcceleration * Time.fixedDeltaTime * Time.fixedDeltaTime;
        if (isClockwise)
        {
            // Velocity is added as degrees per physics step, not scaled by the step length.
            // isClockwise only picks the sign of that step.
            transform.localEulerAngles = GameTools.V3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + _currentVelocity);
        }
        else
        {
            transform.localEulerAngles = GameTools.V3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z - _currentVelocity);
        }

        _currentVelocity = _currentVelocity + _currentAcceleration * Time.fixedDeltaTime;
        // The lower clamp stops friction from ever halting the gear. For example, with FRICTION at
        // -4 and a 0.02 s step, speed drops by 0.08 per step until it settles at 0.5.
        _currentVelocity = Mathf.Clamp(_currentVelocity, GEAR_MIN_SPEED, GEAR_MAX_SPEED);
    }

    #endregion

    public void Accelerate()
    {
        _currentAcceleration = 20;
        _applyForceTime = Time.timeSinceLevelLoad;
    }
}
