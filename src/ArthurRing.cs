/*
 * Turns a ring when the pointer is dragged around the ring's screen-space centre. On release the
 * ring coasts and snaps to a 45-degree step, and then the stage in the slot it stopped on is
 * selected. ArthurStage forwards press and release to OnPress, which records touch positions, and
 * Update does all the motion each frame. While pressed and past distAsDrag, Update turns the ring
 * by DetlaAngle. The first frame after release with isDrag still set becomes a flick, and the
 * flick's last frame maps the final angle to a showRing slot of arthur.zone.
 */
using System;
using UnityEngine;

public class ArthurRing : MonoBehaviour
{
    #region variables

    [Header("Components")]
    public MirrorArthur arthur;                         // 魔镜上级

    public Transform ring;                              // 魔镜齿轮

    [HideInInspector]
    public Vector2 center = Vector2.zero;               // 齿轮中心
    [HideInInspector]
    public Vector2 touchStart = Vector2.zero;           // 触摸按下位置
    [HideInInspector]
    public Vector2 touchEnd = Vector2.zero;             // 触摸抬起位置
    [HideInInspector]
    public Vector2 touchPos = Vector2.zero;             // 触摸实时位置
    [HideInInspector]
    public Vector2 lastTouch = Vector2.zero;            // 触摸前帧位置
    [HideInInspector]
    public Vector2 drag = Vector2.zero;                 // 拖拽向量
    [HideInInspector]
    public Vector2 radial = Vector2.zero;               // 径向向量
    [HideInInspector]
    public Vector2 tangent = Vector2.zero;              // 切向向量

    [Header("Runtime")]
    public float currAngle = 0f;                        // 当前详细角度
    public float lastAngle = 0f;                        // 上次详细角度
    public float deltaAngle = 0f;                       // 旋转角度

    public float flickAngle = 0f;                       // 惯性角度
    public float flickStart = 0f;                       // 惯性初始角
    public float flickEnd = 0f;                         // 惯性终止角
    public float flickTime = 0f;                        // 惯性经过时间

    public bool isPress = false;                        // 按下
    public bool lastPress = false;                      // 上次按下
    public bool isDrag = false;                         // 拖拽
    public bool clockwise = false;                      // 顺时针
    public bool isFlick = false;                        // 惯性 

    [Header("Config")]
    public float distAsDrag = 10f;                      // 带入拖动的距离
    public float flickForce = 1f;                       // 惯性加力系数
    public float flickDuration = 0.15f;                 // 惯性持续时间
    #endregion

    private void Start(){}
    private void Update()
    {
        if (this.isPress)
        {
            Camera camera = UICamera.currentCamera;
            // The centre is recomputed each frame in screen pixels so that it is in the same space
            // as Input.mousePosition.
            this.center = camera.WorldToScreenPoint(this.transform.position);
            this.lastTouch = this.touchPos;
            this.touchPos = Input.mousePosition;
            // Dragging starts only once the pointer is at least distAsDrag pixels (10 by default)
            // from touchStart. A shorter movement leaves the ring still.
            this.isDrag = Vector2.Distance(this.touchPos, this.touchStart).CompareTo(this.distAsDrag) >= 0;
            if (this.isDrag)
            {
                this.drag = this.touchPos - this.lastTouch;
                this.radial = (this.touchPos - this.center).normalized;
                // DetlaAngle returns an unsigned angle. The direction comes from clockwise, which
                // DetlaAngle sets as a side effect, so it must run before the branch below.
                this.deltaAngle = this.DetlaAngle();
                if (this.deltaAngle.CompareTo(0f) != 0)
                {
                    if (this.clockwise)
                    {
                        this.ring.transform.localRotation = Quaternion.Euler(0f, 0f, this.ring.transform.localRotation.eulerAngles.z - this.deltaAngle);
                    }
                    else
                    {
                        this.ring.transform.localRotation = Quaternion.Euler(0f, 0f, this.ring.transform.localRotation.eulerAngles.z + this.deltaAngle);
                    }
                }
            }
        }
        else if (this.isDrag)
        {
            // This runs once after release, because isDrag is cleared at the end. The last frame's
            // pointer movement, scaled by flickForce, becomes the coasting distance.
            this.drag = (this.touchEnd - this.lastTouch) * this.flickForce;
            this.radial = (this.lastTouch - this.center).normalized;
            this.deltaAngle = this.DetlaAngle();
            this.isFlick = true;
            this.flickTime = 0f;
            // For the flick, a clockwise motion gives a positive offset to z and a
            // counterclockwise motion gives a negative one.
            if (this.clockwise)
            {
                this.deltaAngle = Mathf.Abs(this.deltaAngle);
            }
            else
            {
                this.deltaAngle = Mathf.Abs(this.deltaAngle) * -1f;
            }
            this.flickStart = this.ring.transform.localRotation.eulerAngles.z;
            this.flickEnd = this.flickStart + this.deltaAngle;
            // The target snaps to the nearer of the two 45-degree multiples around it. For
            // example, with flickEnd 100, 100 % 45 is 10, so the candidates are 90 and 135, and 90
            // wins because 10 <= 35. A tie goes to the lower candidate.
            float num = this.flickEnd - this.flickEnd % 45f;
            float num2 = num + 45f;
            if (Mathf.Abs(num - this.flickEnd).CompareTo(Mathf.Abs(num2 - this.flickEnd)) <= 0)
            {
                this.flickEnd = num;
            }
            else
            {
                this.flickEnd = num2;
            }
            this.isDrag = false;
        }
        if (this.isFlick)
        {
            this.flickTime += Time.deltaTime;
            float num;
            // Progress is clamped to 0..1, so the last frame lands exactly on flickEnd even when
            // flickTime overshoots flickDuration.
            num = Mathf.Clamp01(this.flickTime / this.flickDuration);
            this.isFlick = this.flickTime.CompareTo(this.flickDuration) < 0;
            float angle = Mathf.Lerp(this.flickStart, this.flickEnd, num);
            this.ring.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            if (!this.isFlick)
            {
                // This turns the snapped angle into a slot index. For example, 90 gives 8 - 2 = 6,
                // 0 or 360 gives 8, which wraps to 0, and 405 gives -1, which wraps to 7. These
                // numbers match the angles ArthurZone.SelectStage assigns to each slot.
                int num2 = Mathf.RoundToInt(8f - this.flickEnd / 45f);
                if (num2 < 0)
                {
                    num2 = 7;
                }
                if (num2 > 7)
                {
                    num2 = 0;
                }
                foreach (ArthurStage stage in this.arthur.zone.stages)
                {
                    stage.Select(false);
                }
                // The scan goes down from the computed slot to the first slot that holds a stage,
                // so an empty slot falls back to a lower index. If no slot down to 0 has a stage,
                // everything stays deselected.
                for(int i=num2; i>=0; i--)
                {
                    Transform transform = this.arthur.zone.showRing[i];
                    ArthurStage stage = transform.GetComponentInChildren<ArthurStage>();
                    if(stage != null){
                        this.arthur.SelectStage(stage);
                        stage.Select(true);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// ArthurStage calls this with true on press and false on release. A new press stops any
    /// running flick, so Update stops the animation and the ring follows the new drag instead.
    /// </summary>
    public void OnPress(bool pressed)
    {
        this.lastPress = this.isPress;
        this.isPress = pressed;
        if (pressed)
        {
            this.isDrag = false;
            this.isFlick = false;
            this.touchStart = Input.mousePosition;
        }
        else
        {
            this.touchEnd = Input.mousePosition;
        }
    }

    #region methods
    /// <summary>
    /// Estimates how far the pointer turned about the centre this frame. It steps from touchPos
    /// along the tangent by drag.magnitude and measures the angle from radial to the direction of
    /// that point. It returns 0 when there was no movement.
    /// </summary>
    private float DetlaAngle()
    {
        float mag = this.drag.magnitude;
        if (mag.CompareTo(0f) > 0)
        {
            this.lastAngle = this.currAngle;
            // Vector2.Angle is unsigned (0..180) and measured from screen right. It grows
            // counterclockwise in the upper half and clockwise in the lower half, so the flip for
            // radial.y >= 0 turns "the angle grew" into a real screen direction.
            this.currAngle = Vector2.Angle(Vector2.right, this.radial);
            this.clockwise = this.currAngle.CompareTo(lastAngle) > 0;
            bool upVertical = radial.y.CompareTo(0f) >= 0;
            bool upHorizal = currAngle.CompareTo(90f) > 0;
            if (upVertical)
            {
                this.clockwise = !this.clockwise;
            }
            // The tangent is radial turned a quarter turn, with the components swapped. The four
            // quadrant cases only choose its signs so that it points along the sensed direction.
            if (this.clockwise)
            {
                if (upVertical && upHorizal)
                {
                    tangent = new Vector2(Mathf.Abs(radial.y),  Mathf.Abs(radial.x));
                }
                else if (upVertical && !upHorizal)
                {
                    tangent = new Vector2(Mathf.Abs(radial.y), -Mathf.Abs(radial.x));
                }
                else if (!upVertical && upHorizal)
                {
                    tangent = new Vector2(-Mathf.Abs(radial.y),  Mathf.Abs(radial.x));
                }
                else if (!upVertical && !upHorizal)
                {
                    tangent = new Vector2(-Mathf.Abs(radial.y), -Mathf.Abs(radial.x));
                }
            }
            else
            {
                if (upVertical && upHorizal)
                {
                    tangent = new Vector2(-Mathf.Abs(radial.y), -Mathf.Abs(radial.x));
                }
                else if (upVertical && !upHorizal)
                {
                    tangent = new Vector2(-Mathf.Abs(radial.y), Mathf.Abs(radial.x));
                }
                else if (!upVertical && upHorizal)
                {
                    tangent = new Vector2(Mathf.Abs(radial.y), -Mathf.Abs(radial.x));
                }
                else if (!upVertical && !upHorizal)
                {
                    tangent = new Vector2(Mathf.Abs(radial.y), Mathf.Abs(radial.x));
                }
            }
            // For a small step the result is about atan(mag / distance from the centre). For
            // example, a 10-pixel step at 100 pixels out gives about 5.7 degrees.
            Vector2 tangentPos = this.touchPos + this.tangent * mag;
            Vector2 tangentDir = (tangentPos - this.center).normalized;
            return Vector2.Angle(radial, tangentDir);
        }
        return 0f;
    }
    #endregion
}
