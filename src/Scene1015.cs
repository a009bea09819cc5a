/*
 * Runs a stage with several waves. It shows one wave's objects at a time, swings door sets open
 * and shut, and stages a white flash with two gate effects before switching to position 4. The
 * camera-path event hook runs a fixed three-step cycle kept in _callCount: the first call opens
 * the doors, the second may start the boss coroutine, and the third fades a black mask and
 * switches the wave. The current wave is kept in slot 0 of the scene data, so OnRestore can reopen
 * it. The cam path methods map wave strings onto a small set of clip names before
 * GetCamPathByFromTo searches for them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene1015 : StageSceneBase
{
    #region Constants

    private const string TO_BOSS_EFFECT_PREFAB_PATH = "Prefabs/Scenes/scene1015_gate_effect_prefab";

    #endregion

    #region Serialized Fields

    /// <summary>
    /// Indexed from 0 while wave numbers start at 1, so waveGO[i] is shown only when i equals the
    /// wave minus 1.
    /// </summary>
    public GameObject[] waveGO;
    /// <summary>
    /// All hidden for wave 4 and all shown for any other wave.
    /// </summary>
    public GameObject[] doorRoots;
    /// <summary>
    /// Left doors turn to -95 degrees of yaw in OpenDoors, and doorR turns to +95; ResetDoors sets
    /// both sets back to zero.
    /// </summary>
    public GameObject[] doorL;
    public GameObject[] doorR;

    #endregion

    #region Private Fields

    private GameObject toBossEffectL;
    private GameObject toBossEffectR;
    /// <summary>
    /// Counts camera path events modulo 3, so it runs 0, 1, 2, 0 and so on; it lives only in memory
    /// and starts at 0 again for a new instance.
    /// </summary>
    private int _callCount;
    /// <summary>
    /// The shared UI mask from Battle2DGui, fetched on enter and on restore; both coroutines write
    /// its color and alpha.
    /// </summary>
    private UI2DSprite _mask;

    #endregion

    #region Private Properties

    private int _currentEnabledWave
    {
        // Slot 0 of the scene data; it reads 1 when the slot is empty or not a number, so a fresh
        // scene starts on wave 1.
        get { return _data.GetIntData(0, 1); }
        set { _data.SetIntData(0, value); }
    }

    #endregion

    #region Public/Protected/Private Methods

    protected override void OnInit()
    {
        // One prefab backs both effects, and both stay hidden until a path toward position 4
        // starts.
        GameObject prefab = Resources.Load<GameObject>(TO_BOSS_EFFECT_PREFAB_PATH);

        toBossEffectL = GameObject.Instantiate(prefab);
        toBossEffectL.SetActive(false);

        toBossEffectR = GameObject.Instantiate(prefab);
        toBossEffectR.SetActive(false);
    }

    protected override void OnRelease()
    {
        _mask = null;
    }

    public override void OnEnterScene(int enterPosition)
    {
        // Stored before the wave is shown, so a later restore reopens the same wave.
        _currentEnabledWave = enterPosition;
        BaseSingleton<Battle2DGui>.GetInstance().isShowFinalEncounter = false;
        _mask = BaseSingleton<Battle2DGui>.GetInstance().sceneMask;

        OpenWaveGameObject(enterPosition);
    }

    public override void OnRestore()
    {
        BaseSingleton<Battle2DGui>.GetInstance().isShowFinalEncounter = false;
        _mask = BaseSingleton<Battle2DGui>.GetInstance().sceneMask;

        // Uses the saved wave instead of an enter position, for example reopening wave 3 after a
        // reload.
        OpenWaveGameObject(_currentEnabledWave);
    }

    public override void OnPlayCamPathStart(int fromPosition, int toPosition)
    {
        // Only a path ending at 4 shows the gate effects; they are parented to the scene, set at
        // the same depth with mirrored yaw, and then shown.
        if (toPosition == 4)
        {
            Transform t = toBossEffectL.transform;
            t.parent = this.transform;
            t.localPosition = new Vector3(-180.4f, 0, 1326.9f);
            t.localEulerAngles = new Vector3(0, -25.81677f, 0);
            t.localScale = Vector3.one;

            t = toBossEffectR.transform;
            t.parent = this.transform;
            t.localPosition = new Vector3(358.2f, 0, 1326.9f);
            t.localEulerAngles = new Vector3(0, 25.81677f, 0);
            t.localScale = Vector3.one;

            toBossEffectL.SetActive(true);
            toBossEffectR.SetActive(true);
        }
    }

    public override void OnPlayCamPathEvent(int fromPosition, int toPosition)
    {
        // The branch depends on the call's place in the cycle, not on the positions: at 0 the
        // doors start opening and the mask is made active at alpha 0, ready for the coroutines to
        // set it.
        if (_callCount == 0)
        {
            OpenDoors();
            _mask.alpha = 0;
            _mask.gameObject.SetActive(true);
        }
        else if (_callCount == 1)
        {
            // Second call: only a move to 4 acts here, and the wave switch for other targets waits
            // for the third call.
            if (toPosition == 4)
            {
                // 馬上要轉到 boss
                StartCoroutine(ShowGoToBossCo(fromPosition, toPosition));
            }
        }
        else
        {
            // Third call, for a target other than 4: fade out of black, show and save the target
            // wave, and snap the doors shut; a move to 4 is left to ShowGoToBossCo.
            if (toPosition != 4)
            {
                StartCoroutine(ShowMaskCo(Color.black));
                OpenWaveGameObject(toPosition);
                _currentEnabledWave = toPosition;
                ResetDoors();
            }
        }

        // Example: over three events _callCount becomes 1, then 2, then 3 % 3 = 0, which is ready
        // for the next path.
        _callCount++;
        _callCount = _callCount % 3;
    }

    private void ResetDoors()
    {
        Vector3 angle = Vector3.zero;
        // Every door snaps straight back to zero rotation, while OpenDoors hands each door to
        // localEulerAnglesTo.
        doorL.ForEach((d, i) => d.transform.localEulerAngles = angle);
        doorR.ForEach((d, i) => d.transform.localEulerAngles = angle);
    }

    private void OpenDoors()
    {
        Vector3 left = Vector3.zero;
        Vector3 right = Vector3.zero;
        left.y = -95;
        right.y = 95;

        if (doorL != null)
            doorL.ForEach((d, i) =>
            {
                d.transform.localEulerAnglesTo(1, left);
            });
        if (doorR != null)
            doorR.ForEach((d, i) =>
            {
                d.transform.localEulerAnglesTo(1, right);
            });
    }

    private void OpenWaveGameObject(int waveNum)
    {
        waveGO.ForEach((go, i) =>
        {
            // Example: waveNum 2 leaves only waveGO[1] active, while waveNum 0, or a number past
            // the array length, leaves every wave off.
            go.SetActive(i == waveNum - 1);
        }
        );
        // Wave 4 has no doors, so every door root goes off.
        if (waveNum == 4)
        {
            doorRoots.ForEach((d, i) => d.SetActive(false));
        }
        else
        {
            doorRoots.ForEach((d, i) => d.SetActive(true));
        }

    }

    #endregion

    #region Coroutines

    private IEnumerator ShowMaskCo(Color maskColor)
    {
        _mask.color = maskColor;

        // progress grows by deltaTime each frame, so at 60 frames a second the alpha falls from 1
        // to 0 over about 60 frames; the last step can overshoot 1, so alpha is set to 0 after the
        // loop.
        float duration = 1.0f;
        float progress = 0.0f;

        while (progress < 1.0f)
        {
            _mask.alpha = GameMaths.EaseOutSine(1f, 0f, progress);
            yield return 0;

            progress += Time.deltaTime / duration;
        }

        // Leaves the mask off and black; the first call of the next cycle, or ShowGoToBossCo, sets
        // it up again.
        _mask.alpha = 0;
        _mask.gameObject.SetActive(false);
        _mask.color = Color.black;
    }

    private IEnumerator ShowGoToBossCo(int fromWave, int toWave)
    {
        // Waits 2.3 seconds (2.4 minus 0.1) before it turns the mask fully white.
        float delay = 2.4f;

        yield return new WaitForSeconds(delay - 0.1f);

        _mask.color = Color.white;
        _mask.alpha = 1;

        yield return CoroutineReturnHelper.shortWait0010;

        // The wave switches while the white mask covers the screen, between the two short waits.
        OpenWaveGameObject(toWave);
        _currentEnabledWave = toWave;
        doorRoots.ForEach((d, i) => d.SetActive(false));

        yield return CoroutineReturnHelper.shortWait0020;
        // The fade runs as its own coroutine, so the gate effects below are hidden as soon as it
        // begins.
        StartCoroutine(ShowMaskCo(Color.white));

        toBossEffectL.SetActive(false);
        toBossEffectL.transform.parent = this.transform;
        toBossEffectR.SetActive(false);
        toBossEffectR.transform.parent = this.transform;
    }

    public override void CalculateFromToPosition(string fromString, string toString, out int fromPosition,
        out int toPosition)
    {
        // Unlike the base version, a target such as "3L" or "2R" is read by dropping the letter:
        // "3L" fails the first parse, becomes "3", and gives 3.
        if (!int.TryParse(fromString, out fromPosition))
            fromPosition = 0;
        if (!int.TryParse(toString, out toPosition))
        {
            // The default of 1 stands when the string has neither letter; if it has one but the
            // rest is not a number, TryParse sets 0, so "L" gives 0.
            toPosition = 1;
            if (toString.Contains("L"))
                int.TryParse(toString.Replace("L", string.Empty), out toPosition);
            else if (toString.Contains("R"))
                int.TryParse(toString.Replace("R", string.Empty), out toPosition);
        }
    }

    /// <summary>
    /// 不知道為什麼這個 scene 上可以調的 camPath 數實在太多，所以在這邊統一餵到 adatper 去算與調用
    /// </summary>
    private void AdjustStartEndPointCamPathFormat(ref string fromString, ref string toString, bool isStart)
    {
        string fromCamPathString;
        string toCamPathString;
        int realFromPosition;
        int realToPosition;
        // Example: from "2" to "3L" gives realFrom 2, so the start path becomes 01 to 0L; with
        // isStart false and no 4 in the target, it becomes 00 to 01.
        CalculateFromToPosition(fromString, toString, out realFromPosition, out realToPosition);

        // The same string on both sides means no move: a target of 4 maps to 01 to 04, and any
        // other target maps to 00 to 01.
        if (fromString == toString)
        {
            if (realToPosition == 4)
            {
                fromCamPathString = "01";
                toCamPathString = "04";
            }
            else
            {
                fromCamPathString = "00";
                toCamPathString = "01";
            }
        }
        else
        {
            int wave = 1;
            // The wave is judged by whether the target text contains "4", not by the parsed
            // number.
            if (toString.Contains("4"))
            {
                wave = 4;
            }

            // A start of 0, which covers an unparsable start, takes 0A to 01, or 01 to 04 when
            // heading to 4.
            if (realFromPosition == 0)
            {
                if (toString.Contains("4"))
                {
                    fromCamPathString = "01";
                    toCamPathString = "04";
                }
                else
                {
                    fromCamPathString = "0A";
                    toCamPathString = "01";
                }
            }
            else
            {
                if (isStart)
                {
                    fromCamPathString = "01";
                    toCamPathString = "0L";
                }
                else
                {
                    if (wave == 1)
                    {
                        fromCamPathString = "00";
                        toCamPathString = "01";
                    }
                    else
                    {
                        fromCamPathString = "01";
                        toCamPathString = "04";
                    }
                }
            }
        }

        fromString = fromCamPathString;
        toString = toCamPathString;
    }

    public override AnimationClip GetStartPointCamPath(string fromString, string toString)
    {
        // Start and end paths share one mapping, and only isStart tells them apart.
        AdjustStartEndPointCamPathFormat(ref fromString, ref toString, true);
        return GetCamPathByFromTo(fromString, toString);
    }

    public override AnimationClip GetEndPointCamPath(string fromString, string toString)
    {
        AdjustStartEndPointCamPathFormat(ref fromString, ref toString, false);
        return GetCamPathByFromTo(fromString, toString);
    }

    /// <summary>
    /// 不知道為什麼這個 scene 上可以調的 camPath 數實在太多，所以在這邊統一餵到 adatper 去算與調用
    /// </summary>
    public override List<CamPathOption> GetPlayCamPathName(string fromString, string toString,
        out int fromInt, out int toInt)
    {
        // Builds one option for no move or for a start from 0, and two options for other moves:
        // the side path first, then the path into the wave.
        List<CamPathOption> options = new List<CamPathOption>();
        CalculateFromToPosition(fromString, toString, out fromInt, out toInt);

        CamPathOption opt;

        if (fromString == toString)
        {
            if (toInt == 4)
            {
                opt = new CamPathOption();
                opt.fromStage = "01";
                opt.toStage = "04";
                opt.delay = 0;
                options.Add(opt);
            }
            else
            {
                opt = new CamPathOption();
                opt.fromStage = "00";
                opt.toStage = "01";
                opt.delay = 0;
                options.Add(opt);
            }
        }
        else
        {
            int wave = 1;
            if (toString.Contains("4"))
            {
                wave = 4;
            }

            if (fromInt == 0)
            {
                if (toString.Contains("4"))
                {
                    toString = "04";
                }
                else
                {
                    toString = "01";
                }
            }
            else
            {
                // A target with no L or R picks a side from Rand.Range: 0 gives 0L, and any other
                // result gives 0R.
                if (toString.Contains("L"))
                    toString = "0L";
                else if (toString.Contains("R"))
                    toString = "0R";
                else
                    toString = Rand.Range(0, 2, Rand.NORMAL) == 0 ? "0L" : "0R";
            }

            if (fromInt == 0)
            {
                if (toString.Contains("4"))
                {
                    opt = new CamPathOption();
                    opt.fromStage = "01";
                    opt.toStage = toString;
                    opt.delay = 0;
                    options.Add(opt);
                }
                else
                {
                    opt = new CamPathOption();
                    opt.fromStage = "0A";
                    opt.toStage = toString;
                    opt.delay = 0;
                    options.Add(opt);
                }
            }
            else
            {
                opt = new CamPathOption();
                opt.fromStage = "01";
                opt.toStage = toString;
                // Example: from "2" to "4" gives 01 to 0L or 0R with delay 2.0666668, then 01 to
                // 04; from "2" to "3R" gives 01 to 0R, then 00 to 01, both with delay 0.
                if (wave == 4)
                    opt.delay = 2.0666668f;
                else
                    opt.delay = 0;
                options.Add(opt);

                opt = new CamPathOption();
                if (wave == 1)
                {
                    opt.fromStage = "00";
                    opt.toStage = "01";
                }
                else
                {
                    opt.fromStage = "01";
                    opt.toStage = "04";
                }
                opt.delay = 0;
                options.Add(opt);
            }
        }

        return options;
    }

    protected override int GetSceneDataSize()
    {
        // One slot, which holds the current wave.
        return 1;
    }

    #endregion
}
