/*
 * Animates a stage's set pieces. The gate, round table, pillar and metal stick clips play as the
 * camera moves between positions, and the played flags kept in slots 0 to 3 of the scene data let
 * OnRestore jump each played clip to its end. Every frame, Update sways three flags and bobs a
 * cloud with cosine waves whose phase and speed are picked at random once in OnInit.
 */
using UnityEngine;

public class Scene1016 : StageSceneBase
{
    #region Serialized Fields

    public Animation aniGate;
    public Animation aniRoundTable;
    public Animation aniPillar;
    public Animation aniMetalStick;
    public GameObject goFlag01;
    public GameObject goFlag02;
    public GameObject goFlag03;
    public GameObject goCloud;

    #endregion

    #region Private Fields

    private Transform tfFlag01;
    private Transform tfFlag02;
    private Transform tfFlag03;
    private Transform tfCloud;
    /// <summary>
    /// Phases are picked per instance so the flags do not swing in step; each base falls from -180
    /// to 180.
    /// </summary>
    private float fFlag01Base;
    private float fFlag02Base;
    private float fFlag03Base;
    /// <summary>
    /// Each speed falls from 0.55 to 1.25.
    /// </summary>
    private float fFlag01Speed;
    private float fFlag02Speed;
    private float fFlag03Speed;
    /// <summary>
    /// The starting cloud height; the bob is added to this value, not to the current height, so the
    /// cloud does not drift.
    /// </summary>
    private float fCloudInitPosition;

    #endregion

    #region Public Properties

    public bool _isGatePlayed
    {
        get { return _data.GetBoolData(0); }
        set { _data.SetBoolData(0, value); }
    }

    public bool _isRoundTablePlayed
    {
        get { return _data.GetBoolData(1); }
        set { _data.SetBoolData(1, value); }
    }

    public bool _isPillarPlayed
    {
        get { return _data.GetBoolData(2); }
        set { _data.SetBoolData(2, value); }
    }

    public bool _isMetalStickPlayed
    {
        get { return _data.GetBoolData(3); }
        set { _data.SetBoolData(3, value); }
    }

    #endregion

    #region Public/Protected/Private Methods

    protected override void OnInit()
    {
        tfFlag01 = goFlag01.transform;
        tfFlag02 = goFlag02.transform;
        tfFlag03 = goFlag03.transform;
        tfCloud = goCloud.transform;

        fFlag01Base = Random.value * 360 - 180;
        fFlag02Base = Random.value * 360 - 180;
        fFlag03Base = Random.value * 360 - 180;
        fFlag01Speed = Random.value * 0.7f + 0.55f;
        fFlag02Speed = Random.value * 0.7f + 0.55f;
        fFlag03Speed = Random.value * 0.7f + 0.55f;
        fCloudInitPosition = tfCloud.localPosition.y;
    }

    public override void OnEnterScene(int enterPosition)
    {
    }

    public override void OnRestore()
    {
        if (_isGatePlayed)
            aniGate[aniGate.clip.name].normalizedTime = 1;
        if (_isRoundTablePlayed)
            aniRoundTable[aniRoundTable.clip.name].normalizedTime = 1;
        if (_isPillarPlayed)
            aniPillar[aniPillar.clip.name].normalizedTime = 1;
        if (_isMetalStickPlayed)
            aniMetalStick[aniMetalStick.clip.name].normalizedTime = 1;
    }

    public override void OnPlayCamPathStart(int fromPosition, int toPosition)
    {
        // The gate plays every time a 0 to 1 path starts, while the other pieces check their flags
        // and play only once.
        if (fromPosition == 0 && toPosition == 1)
        {
            _isGatePlayed = true;
            aniGate.Play(PlayMode.StopAll);
        }

        if (fromPosition == 1 && toPosition == 3)
        {
            if (!_isRoundTablePlayed)
            {
                _isRoundTablePlayed = true;
                aniRoundTable.Play(PlayMode.StopAll);
            }

            if (!_isPillarPlayed)
            {
                _isPillarPlayed = true;
                aniPillar.Play(PlayMode.StopAll);
            }
        }

        // A 2 to 3 start also plays the metal stick if the 1 to 2 event has not played it yet.
        if (fromPosition == 2 && toPosition == 3)
        {
            if (!_isMetalStickPlayed)
            {
                _isMetalStickPlayed = true;
                aniMetalStick.Play(PlayMode.StopAll);
            }
        }
    }

    public override void OnPlayCamPathEvent(int fromPosition, int toPosition)
    {
        if (fromPosition == 1 && toPosition == 2)
        {
            //移動到2時才播鐵棍動畫
            if (!_isMetalStickPlayed)
            {
                _isMetalStickPlayed = true;
                aniMetalStick.Play(PlayMode.StopAll);
            }
        }
    }

    protected override int GetSceneDataSize()
    {
        // Four bool slots, at indices 0 to 3, as used by the properties above.
        return 4;
    }

    private void Update()
    {
        if (tfFlag01 != null)
        {
            Vector3 t = tfFlag01.localEulerAngles;
            // The x tilt is the cosine of time plus phase, times speed, scaled to the range -5 to
            // 5 degrees; with speed 1, one full swing takes about 6.28 seconds.
            t.x = Mathf.Cos((Time.timeSinceLevelLoad + fFlag01Base) * fFlag01Speed) * 5;
            tfFlag01.localEulerAngles = t;
        }

        if (tfFlag02 != null)
        {
            Vector3 t = tfFlag02.localEulerAngles;
            t.x = Mathf.Cos((Time.timeSinceLevelLoad + fFlag02Base) * fFlag02Speed) * 5;
            tfFlag02.localEulerAngles = t;
        }

        if (tfFlag03 != null)
        {
            Vector3 t = tfFlag03.localEulerAngles;
            t.x = Mathf.Cos((Time.timeSinceLevelLoad + fFlag03Base) * fFlag03Speed) * 5;
            tfFlag03.localEulerAngles = t;
        }

        if (tfCloud != null)
        {
            Vector3 t = tfCloud.localPosition;
            // The cloud moves 3 units up and down around its start; time is scaled by 0.75, so one
            // cycle takes about 8.4 seconds.
            t.y = fCloudInitPosition + Mathf.Cos((Time.timeSinceLevelLoad / 4f) * 3) * 3;
            tfCloud.localPosition = t;
        }
    }

    #endregion
}
