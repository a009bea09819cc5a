/*
 * Flies an effect toward an end point: once _isInit is set, each frame advances a position with
 * accelerated motion, steers its direction toward _vEndPos, and scales the object from the
 * direction's z. Outside battle, once close to the target it snaps there and fires the stored
 * callback. It then hides its sprite and particles, restores orgScale, hands itself to
 * UpgradeAnimation.DisactiveTrailEffect and stops updating.
 */
using UnityEngine;


public class UpgradeEffectScript : MonoBehaviour 
{
    public GameObject goParticle;
    public UISprite   spriteHead;

    bool _isInit = false;
    private int  _attribute;
    private Vector3 _vStartPos;
    private Vector3 _vEndPos;
    int _dir;

    
    private SimpleCallback _callback;
    
    private int _rotateSection; 
    private float _rotateAngle;
    public Vector3 orgScale;
    
    Vector3 _direction; // 蛇的方向
    float _speed = 0.0f; // 蛇的速度
    float _acceleration = 0.0f; // 蛇的加速度
    float _accelerationDir = 0.0f;
    Vector3 _finalDirection;
    private float _oldSpeed;

    float _turningSpeed = 1.0f; // 蛇的转弯速度
    private Vector3 _currentPosition;

    void Update ()
    {
        if (!_isInit)
            return;

        _UpdateVelocity();
        _UpdateScale();

        // Arrival is checked only when no Battle2DGui instance exists.
        if (Battle2DGui.GetInstance() == null)
        {
            // A sqrMagnitude under 0.07 means within about 0.26 units of the target; x and y snap
            // to it while z is kept.
            if((_vEndPos-_currentPosition).sqrMagnitude < 0.07f)
            {
                transform.position = new Vector3(_vEndPos.x, _vEndPos.y, transform.position.z);
                
                if(this._callback != null)
                    this._callback.SendCallback();
                    
                spriteHead.enabled      = false;
                goParticle.SetActive(false);
                transform.localScale = orgScale;
                UpgradeAnimation.DisactiveTrailEffect(this.gameObject);
                this._isInit = false;
            }
        }
    }

    public void Init()
    {
        spriteHead.enabled = true;
        goParticle.SetActive(true);
        
        // The sprite and particles shown above are turned off again through GameTools.DoAction
        // with 0.91f.
        GameTools.DoAction(delegate() {
            spriteHead.enabled      = false;
            goParticle.SetActive(false);
        }, 0.91f);
    }
    
    void _UpdateVelocity()  
    {                       
        _speed = _oldSpeed + ( _acceleration * Time.deltaTime );           // 当前速度=上一帧速度+加速度*时间

        _finalDirection = (_vEndPos - _currentPosition).normalized;     // 最终方向=（目标点-自身点）正规化   
        _direction = Vector3.Lerp(_direction, _finalDirection, Time.deltaTime * _turningSpeed);   // 方向=线性插值(要转过去的方向，目标方向，每帧转动的角度)

        // With a previous speed of 0, acceleration 10 and a 0.1 s frame, this step moves 0.05
        // units along the current direction.
        _currentPosition += (_oldSpeed*Time.deltaTime + 0.5f * _acceleration * Time.deltaTime*Time.deltaTime) * _direction; // 当前位置=上一帧位置+（上一帧速度*时间+0.5*当前加速度*时间*时间）*方向
        transform.position = _currentPosition;

        _oldSpeed = _speed;                                 //用当前速度换上一帧速度
        // _accelerationDir is added once per frame and is not scaled by frame time.
        _acceleration += _accelerationDir;                  //当前加速度+加速度在当前方向上的加速度
    }

    void _UpdateScale()
    {
        // A direction z of 0 gives 1.5 times orgScale, and a z of -0.6 shrinks the object to zero.
        this.transform.localScale= orgScale*(1.5f + _direction.z* 2.5f);
    }
}
