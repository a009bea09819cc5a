/*
 * Flies a UI image from a slightly jittered start toward an end point along a bending path, then
 * reports the chain percentage to the battle GUI and fires an optional callback. Init pops the
 * image in and seeds random speed, acceleration and turn rate. A delayed Move starts an upward
 * drift and a fade-out. While _isInit is set, each Update advances the motion through
 * _UpdateVelocity until the position's y falls below the end's y.
 */
using UnityEngine;

public class ChainUiScript : MonoBehaviour
{
    public RectTransform rt;
    public UnityEngine.UI.Image image;

    private bool _isInit = false;

    private Vector3 _vEndPos;

    private SimpleCallback _callback;

    private int _rotateSection = 0;
    private float _rotateAngle = 0;

    private Vector3 _direction;

    private float _velocity = 0;
    private float _acceleration = 0;
    private float _accelerationDir = 0;

    private Vector3 _finalDirection;
    private float _oldVelocity = 0;

    private Vector3 _currentPosition;

    private float _turningSpeed = 0;

    private int _chainPercentage = 0;

    #region Unity lifecycle

    void Start()
    {
    }

    void Update()
    {
        if (!_isInit)
        {
            return;
        }

        _UpdateVelocity();

        // Only y is tested, so the flight ends on passing below the end point, whether or not x
        // matches.
        if (_currentPosition.y < _vEndPos.y)
        {
            if (_callback != null)
            {
                _callback.SendCallback();
            }

            // The percentage is reported again here on arrival, on top of the report made in Move.
            BaseSingleton<Battle2DGui>.GetInstance().ShowChain(_chainPercentage);

            _isInit = false;
        }
    }

    #endregion

    public void Init(Vector3 start, Vector3 end, int chainPercentage, SimpleCallback callback = null)
    {
        transform.localScale = Vector3.zero;
        Go.to(transform, 0.3F, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut));

        start.x += UnityEngine.Random.Range(-5f, 5f);
        start.y += UnityEngine.Random.Range(-5f, 5f);

        _vEndPos = end;
        _currentPosition = start;

        rt.anchoredPosition = _currentPosition;

        // The normalized zero vector is still zero, so the image starts almost still and gains
        // heading as Lerp pulls it toward the target.
        _direction = new Vector3(0, 0, 0).normalized;
        _finalDirection = (end - _currentPosition).normalized;
        _velocity = 1000 + UnityEngine.Random.Range(0f, 300f);
        _oldVelocity = _velocity;
        _acceleration = 120 + UnityEngine.Random.Range(0f, 30f);
        _accelerationDir = -600 - UnityEngine.Random.Range(0f, 300f);
        _turningSpeed = 2 + UnityEngine.Random.Range(0, 1.0f);

        _chainPercentage = chainPercentage;
        _callback = callback;

        TextAlpha = 1;
        SetActive(gameObject, true);

        GameTools.DoAction(() =>
            {
                Move();
            }, 0.3F);
    }

    void _UpdateVelocity()
    {
        _velocity = _oldVelocity + _acceleration * Time.deltaTime;

        _finalDirection = (_vEndPos - _currentPosition).normalized;

        // The slow, random turn rate applies only while _accelerationDir is negative. After the
        // flip below, turning runs at 5.
        if (_accelerationDir < 0)
        {
            _direction = Vector3.Lerp(_direction, _finalDirection, Time.deltaTime * _turningSpeed);
        }
        else
        {
            _direction = Vector3.Lerp(_direction, _finalDirection, Time.deltaTime * 5f);
        }

        // Position moves by the distance for one step, old velocity times dt plus half
        // acceleration times dt squared, along the current heading.
        _currentPosition += (_oldVelocity * Time.deltaTime + 0.5f * _acceleration * Time.deltaTime * Time.deltaTime) * _direction;
        rt.anchoredPosition = _currentPosition;

        _oldVelocity = _velocity;

        // This step is per frame, not scaled by time. With Init's ranges, the first frame already
        // takes acceleration to zero or below (e.g. 120 - 600 = -480). The sign of
        // _accelerationDir then flips, and from the next frame acceleration climbs by 600 to 900
        // per frame.
        _acceleration += _accelerationDir;

        if ((_acceleration <= 0) && (_accelerationDir < 0))
        {
            _accelerationDir *= -1;
        }
    }

    /// <summary>
    /// Recurses so the object and every descendant get the same active state.
    /// </summary>
    private void SetActive(GameObject go, bool active)
    {
        go.SetActive(active);
        foreach (Transform child in go.transform)
        {
            SetActive(child.gameObject, active);
        }
    }

    #region Tweening

    public void Move()
    {
        Go.to(transform, 1f,
            new GoTweenConfig().localPosition(transform.localPosition + new Vector3(0, 20, 0)));
        // The tween finds TextAlpha by its name string, so renaming the property breaks the fade.
        Go.to(this, 1f, new GoTweenConfig().floatProp("TextAlpha", 0f));

        BaseSingleton<Battle2DGui>.GetInstance().ShowChain(_chainPercentage);
    }

    public float TextAlpha
    {
        get { return image.color.a; }
        set
        {
            Color color = image.color;
            color.a = value;
            image.color = color;
        }
    }

    #endregion
}
