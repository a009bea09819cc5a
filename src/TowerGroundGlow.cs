/*
 * Colors a ground mesh through per-vertex RGB and alpha, with the two changed independently. Two
 * state machines advance one step per Update. The GoToColor path tweens once toward a target
 * color. The ready-drag path loops forever through four phases: a flash toward
 * towerGroundDefaultColor[2], a fade back to towerGroundDefaultColor[1], a reset, and a short
 * wait. Both write RGB, and when both run in the same frame the ready-drag write lands last. The
 * coroutines at the end step through the same sequences in coroutine form.
 */
using UnityEngine;
using System.Collections;
using FSTower;

public class TowerGroundGlow : MonoBehaviour
{
    public MeshFilter meshFilter;
    public Color32[] color;
    public Transform tf;

    bool startGotoColor;
    float progressX;
    Color32 curColorX;
    Color32 targetX;
    int bigStepX;


    bool startReadyDrag;
    float progress;
    Color32 startColor;
    Color32 curColor;
    Color32 target;
    int bigStep;


    /// <summary>
    /// Only the r, g and b channels of _rgb are used. Alpha is kept separately in _alpha.
    /// </summary>
    Color32 _rgb = new Color32(0, 0, 0, 1);
    float _alpha = 1;

    /// <summary>
    /// These values are in seconds: 0.8 s for a color change, 0.72 s for the glow-in and 2.4 s for
    /// the glow-out.
    /// </summary>
    float gotoColorDuration = 0.8f;
    float inDuration = 0.72f;
    float outDduration = 2.4f;

    public Color32 RGB
    {
        get
        {
            return _rgb;
        }

        set
        {
            for (int i = 0; i < color.Length; i++)
            {
                color[i].r = value.r;
                color[i].g = value.g;
                color[i].b = value.b;
            }

            // meshFilter.mesh gives this object its own mesh instance in Unity, so these writes do
            // not recolor other objects built from the same asset.
            meshFilter.mesh.colors32 = color;

            _rgb = value;
        }
    }

    public float Alpha
    {
        get
        {
            return _alpha;
        }

        set
        {
            value = Mathf.Clamp(value, 0, 1);

            for (int i = 0; i < color.Length; i++)
            {
                color[i].a = (byte)(value * 255);
            }

            meshFilter.mesh.colors32 = color;

            _alpha = value;
        }
    }

    void Awake()
    {
        tf = transform;
        meshFilter = GetComponent<MeshFilter>();

        color = new Color32[meshFilter.mesh.vertexCount];
        for (int i = 0, imax = color.Length; i < imax; i++)
        {
            color[i].r = 0;
            color[i].g = 0;
            color[i].b = 0;
            color[i].a = 255;
        }
        meshFilter.mesh.colors32 = color;

        // The mesh starts fully transparent, and its RGB stays black until a color is set.
        Alpha = 0;
    }

    void OnDestroy()
    {
        meshFilter = null;
        tf = null;
        color = null;
    }

    //换色
    public void SetColor(Color32 color)
    {
        // The comparison is against the color currently shown, which may be mid-tween rather than
        // a pending target. Any ready-drag loop is stopped before the tween starts.
        if (color.r == _rgb.r && color.g == _rgb.g && color.b == _rgb.b)
        {
            return;
        }
        StopReadyDragEffect();
        GoToColor(color);
    }

    //换色
    public void GoToColor(Color32 color)
    {
        // The tween begins on the next Update. Calling this again restarts progress toward the new
        // target.
        startGotoColor = true;
        progressX = 0;
        bigStepX = 0;
        targetX = color;
    }

    /// <summary>
    /// Tweens from the color shown at call time and yields once per frame. It ends after about 0.8
    /// s.
    /// </summary>
    IEnumerator GoToColorCo(Color32 color)
    {
        float progress = 0;
        Color32 startColor = _rgb;
        Color32 target = color;
        progress = 0;
        while (progress < 1)
        {
            Color32 curColor = _rgb;
            curColor.r = (byte)GameMaths.EaseOutExpo(startColor.r, target.r, progress);
            curColor.g = (byte)GameMaths.EaseOutExpo(startColor.g, target.g, progress);
            curColor.b = (byte)GameMaths.EaseOutExpo(startColor.b, target.b, progress);
            RGB = curColor;

            progress += Time.deltaTime / gotoColorDuration;
            yield return 1;
        }
    }

    //杀戮模式王冠发亮效果
    public void ReadyDragEffect()
    {
        // Progress resets only when the loop is not already running, so repeated calls do not
        // restart the glow.
        if (!startReadyDrag)
        {
            progress = 0;
            bigStep = 0;
        }

        startReadyDrag = true;

    }

    /// <summary>
    /// Leaves the last color on the mesh as it is and does not restore a default.
    /// </summary>
    public void StopReadyDragEffect()
    {

        startReadyDrag = false;

        progress = 0;
        bigStep = 0;
    }





    /// <summary>
    /// Step 0 of the color change only zeroes progress, so the tween starts one frame after
    /// GoToColor.
    /// </summary>
    public void Update()
    {
        if (startGotoColor)
        {
            if (bigStepX == 0)
            {
                progressX = 0;
                bigStepX++;
            }
            else if (bigStepX == 1)//换色
            {
                curColor = _rgb;
                // The tween starts from startColor, a field shared with the ready-drag sequence
                // and assigned only there. The last color written comes from the frame before
                // progressX passed 1.
                curColor.r = (byte)GameMaths.EaseOutExpo(startColor.r, targetX.r, progressX);
                curColor.g = (byte)GameMaths.EaseOutExpo(startColor.g, targetX.g, progressX);
                curColor.b = (byte)GameMaths.EaseOutExpo(startColor.b, targetX.b, progressX);
                RGB = curColor;

                progressX += Time.deltaTime / gotoColorDuration;
                if (progressX > 1)
                {
                    startGotoColor = false;
                    bigStepX = 0;
                }
            }
        }

        if (startReadyDrag)
        {
            // Snaps to default color 1 before each cycle, so every loop starts from the same
            // color.
            if (bigStep == 0)
            {
                RGB = PublicColor.towerGroundDefaultColor[1];
                startColor = _rgb;
                target = PublicColor.towerGroundDefaultColor[2];

                curColor = _rgb;

                bigStep++;
            }
            else if (bigStep == 1)//颜色渐变中...
            {
                if (progress < 1)
                {
                    curColor.r = (byte)GameMaths.EaseOutExpo(startColor.r, target.r, progress);
                    curColor.g = (byte)GameMaths.EaseOutExpo(startColor.g, target.g, progress);
                    curColor.b = (byte)GameMaths.EaseOutExpo(startColor.b, target.b, progress);
                    RGB = curColor;
                    // While the controller is paused, the current color is rewritten but progress
                    // does not advance.
                    if (!FSTowerController.GetInstance().isPause)//当暂停是颜色变化暂停
                    {
                        progress += Time.deltaTime / inDuration;
                        if (progress >= 1)
                        {
                            bigStep++;
                        }
                    }
                }
            }
            else if (bigStep == 2)//颜色渐变完成
            {
                // Snaps exactly to color 2, since the eased value on the last frame may fall short
                // of it.
                RGB = PublicColor.towerGroundDefaultColor[2];
                startColor = _rgb;
                target = PublicColor.towerGroundDefaultColor[1];
                progress = 0;
                bigStep++;
            }
            else if (bigStep == 3)//颜色渐变中...
            {
                if (progress < 1)
                {
                    // EaseInExpo is used here, where step 1 used EaseOutExpo.
                    curColor.r = (byte)GameMaths.EaseInExpo(startColor.r, target.r, progress);
                    curColor.g = (byte)GameMaths.EaseInExpo(startColor.g, target.g, progress);
                    curColor.b = (byte)GameMaths.EaseInExpo(startColor.b, target.b, progress);
                    RGB = curColor;
                    if (!FSTowerController.GetInstance().isPause)//当暂停是颜色变化暂停
                    {
                        progress += Time.deltaTime / outDduration;
                        if (progress >= 1)
                        {
                            bigStep++;
                        }
                    }
                }
            }
            else if (bigStep == 4)//颜色渐变完成
            {
                progress = 0;
                bigStep++;
            }
            else if (bigStep == 5)//等待
            {
                // Pausing does not affect this wait. Progress rises at 1/0.3 per second and the
                // wait ends at 0.3, which takes about 0.09 s.
                progress += Time.deltaTime / 0.3f;
                if (progress >= 0.3f)
                {
                    bigStep = 0;
                }
            }
        }
    }


    /// <summary>
    /// Loops until the coroutine is stopped. It holds on each frame while the controller is paused,
    /// and unlike Update it writes no color during the pause.
    /// </summary>
    IEnumerator readyDragCo()
    {
        float progress = 0;

        while (true)
        {
            RGB = PublicColor.towerGroundDefaultColor[1];
            Color32 startColor = _rgb;
            Color32 target = PublicColor.towerGroundDefaultColor[2];
            progress = 0;
            Color32 curColor = _rgb;

            while (progress < 1)
            {
                curColor.r = (byte)GameMaths.EaseOutExpo(startColor.r, target.r, progress);
                curColor.g = (byte)GameMaths.EaseOutExpo(startColor.g, target.g, progress);
                curColor.b = (byte)GameMaths.EaseOutExpo(startColor.b, target.b, progress);
                RGB = curColor;

                progress += Time.deltaTime / inDuration;
                yield return 1;

                while (FSTowerController.GetInstance().isPause)//当暂停是颜色变化暂停
                {
                    yield return 1;
                }
            }

            RGB = PublicColor.towerGroundDefaultColor[2];
            startColor = _rgb;
            target = PublicColor.towerGroundDefaultColor[1];
            progress = 0;

            while (progress < 1)
            {
                curColor.r = (byte)GameMaths.EaseInExpo(startColor.r, target.r, progress);
                curColor.g = (byte)GameMaths.EaseInExpo(startColor.g, target.g, progress);
                curColor.b = (byte)GameMaths.EaseInExpo(startColor.b, target.b, progress);
                RGB = curColor;

                progress += Time.deltaTime / outDduration;
                yield return 1;

                while (FSTowerController.GetInstance().isPause)//当暂停是颜色变化暂停
                {
                    yield return 1;
                }
            }

            progress = 0;
            while (progress < 1)
            {
                progress += Time.deltaTime / 0.3f;
                yield return 1;
            }
        }

    }

}
