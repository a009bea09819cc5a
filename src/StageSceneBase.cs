/*
 * The base for stage scene scripts that sit beside a StageScene component. It passes through
 * camera and locator data from that component, owns a StageSceneData that keeps per-scene values
 * in Restore, and turns from and to position strings into camera path clips. Awake gathers the
 * controller, the StageScene and the data, then calls OnInit. OnDestroy calls OnRelease, saves and
 * clears the data, and destroys the StageScene's object. EnterScene resizes the data to the
 * subclass's GetSceneDataSize before OnEnterScene runs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(StageScene))]
public abstract class StageSceneBase : MonoBehaviour
{
    #region Protected Fields

    protected StageSceneController _controller;
    protected StageScene _basicScene;
    protected StageSceneData _data;

    #endregion

    #region Public Properties

    public float vfa
    {
        get { return _basicScene.vfa; }
    }

    public float focalLength
    {
        get { return _basicScene.focalLength; }
    }

    public float fov
    {
        get { return _basicScene.fov; }
    }

    public List<AnimationClip> camPathList
    {
        get { return _basicScene.camPathList; }
    }

    public List<Vector3> startPositionList
    {
        get { return _basicScene.startPositionList; }
    }

    public List<Vector3> endPositionList
    {
        get { return _basicScene.endPositionList; }
    }

    public List<Vector3> startRotationList
    {
        get { return _basicScene.startRotationList; }
    }

    public List<Vector3> endRotationList
    {
        get { return _basicScene.endRotationList; }
    }
    
    public List<ResolutionStageHolder> resolutionStageList
    {
        get { return _basicScene.resolutionStageList; }
    }

    #endregion

    #region Public/Protected/Private Methods

    private void Awake()
    {
        _controller = BaseSingleton<StageSceneController>.GetInstance();
        _basicScene = GetComponent<StageScene>();
        // Created before OnInit and loaded at once, so OnInit can already read saved values; when
        // nothing is saved, GetSceneDataSize is called here as well.
        _data = StageSceneData.CreateInstance(this);

        OnInit();
    }

    private void OnDestroy()
    {
        // The subclass release runs while the data is still live; ClearInstance then saves the
        // data before clearing it.
        OnRelease();

        StageSceneData.ClearInstance(_data);

        // Destroys the GameObject of the required StageScene, which is this component's own
        // GameObject.
        Destroy(_basicScene.gameObject);
        _controller = null;
    }

    public void EnterScene(int enterPosition)
    {
        // Trims or pads the loaded entries to the subclass size; for example, a saved "2" stays as
        // the single slot of a size-1 scene.
        _data.ReallocateDataSize();
        OnEnterScene(enterPosition);
    }

    protected virtual void OnInit() { }

    protected virtual void OnRelease() { }

    public virtual void OnEnterScene(int enterPosition) { }

    public virtual void OnRestore() { }

    public virtual void OnPlayCamPathStart(int fromPosition, int toPosition) { }

    public virtual void OnPlayCamPathEvent(int fromPosition, int toPosition) { }

    public virtual void OnPlayCamPathEnd() { }

    public virtual void OnPlayerAttackStart() { }

    public virtual void OnPlayerAttackEnd() { }

    public virtual void OnPlayerAttackHit(int enemyPosition) { }

    public virtual void OnEndGame()
    {
        // Empties the data and saves it, so the next load sees an empty string and allocates fresh
        // slots.
        _data.CleanData();
    }

    #region CamPath Related

    public virtual void CalculateFromToPosition(string fromString, string toString, out int fromPosition,
        out int toPosition)
    {
        // In the base parsing, a non-numeric from becomes 0 and a non-numeric to becomes 1, so "3"
        // and "A" give 3 and 1.
        if (!int.TryParse(fromString, out fromPosition))
            fromPosition = 0;
        if (!int.TryParse(toString, out toPosition))
            toPosition = 1;
    }

    public virtual AnimationClip GetStartPointCamPath(string fromString, string toString)
    {
        return GetCamPathByFromTo(fromString, toString);
    }

    public virtual AnimationClip GetEndPointCamPath(string fromString, string toString)
    {
        return GetCamPathByFromTo(fromString, toString);
    }
    
    protected AnimationClip GetCamPathByFromTo(string fromStage, string toStage)
    {
        // Returns the first clip, in list order, whose name contains "ST" plus fromStage and "-"
        // plus toStage; for example, "01" and "04" match a name that holds both "ST01" and "-04".
        // Returns null when no clip matches.
        Regex fromReg = new Regex(".*ST" + fromStage + ".*");
        Regex toReg = new Regex(".*-" + toStage + ".*");
        for (int i = 0; i < camPathList.Count; i++)
        {
            if (fromReg.Match(camPathList[i].name).Success && toReg.Match(camPathList[i].name).Success)
            {
                return camPathList[i];
            }
        }

        return null;
    }
    
    public virtual List<CamPathOption> GetPlayCamPathName(string fromString, string toString,
        out int fromInt, out int toInt)
    {
        // The base version returns a single option with the strings as given and no delay; an
        // override can return several chained paths.
        CalculateFromToPosition(fromString, toString, out fromInt, out toInt);

        List<CamPathOption> options = new List<CamPathOption>();

        CamPathOption opt;
        opt = new CamPathOption();
        opt.fromStage = fromString;
        opt.toStage = toString;
        opt.delay = 0;
        options.Add(opt);
        return options;
    }
    #endregion

    public void Save()
    {
        _data.SaveWhenWaveEnd();
    }

    public int sceneDataSize
    {
        get { return GetSceneDataSize(); }
    }

    /// <summary>
    /// 請務必大於 0
    /// </summary>
    protected virtual int GetSceneDataSize()
    {
        return 0;
    }

    public List<GameObject> GetLocatorList(int stage)
    {
        return _basicScene.GetLocatorList(stage);
    }

    public List<GameObject> GetShadowList(int stage)
    {
        return _basicScene.GetShadowList(stage);
    }
    /// <summary>
    /// 為了 Restore 用的
    /// </summary>
    public int FindCamPathIndex(AnimationClip clip)
    {
        return _basicScene.FindCamPathIndex(clip);
    }

    #endregion
}

/// <summary>
/// 驅動 Scene 場景上流程動畫所需要的資料量和管理類別
/// </summary>
public class StageSceneData
{
    #region Private Fields

    private StageSceneBase _stageSceneBase;

    /// <summary>
    /// One string per slot; the array is joined with '|' to save and split to load.
    /// </summary>
    private string[] _sceneData;

    #endregion

    #region Private Methods

    /// <summary>
    /// Private, so instances come only from CreateInstance, which also runs Init.
    /// </summary>
    private StageSceneData()
    {
    }

    #endregion

    #region Public Methods

    public static StageSceneData CreateInstance(StageSceneBase stageSceneBase)
    {
        StageSceneData data = new StageSceneData();
        data.Init(stageSceneBase);
        return data;
    }

    public static void ClearInstance(StageSceneData data)
    {
        data.OnRelease();
        data = null;
    }

    private void Init(StageSceneBase stageSceneBase)
    {
        _stageSceneBase = stageSceneBase;
        LoadOrNew();
    }

    public void CleanData()
    {
        _sceneData = new string[0];
        // An empty array joins to an empty string, which LoadOrNew treats as having no save.
        Save();
    }

    private void OnRelease()
    {
        // Saved before the slots are cleared, so the last values outlive the instance.
        Save();

        // dispose all data
        for (int i = _sceneData.Length - 1; i >= 0; i--)
        {
            _sceneData[i] = null;
        }

        _sceneData = null;

        _stageSceneBase = null;
    }

    /// <summary>
    /// 當每 wave 結束時進行存檔得動作
    /// </summary>
    public void SaveWhenWaveEnd()
    {
        Save();
    }

    private void Save()
    {
        string data = string.Join("|", _sceneData);
        Restore.GetInstance().AddData("Parse5", "ta#", data, false);
    }

    private void LoadOrNew()
    {
        _sceneData = new string[1];
        _sceneData[0] = Restore.GetInstance().LoadData<string>("Parse5", "ta#", null);
        // A null or empty result means no save; the one-slot array is then resized to
        // sceneDataSize, and slot 0 stays null.
        if (string.IsNullOrEmpty(_sceneData[0]))
        {
            ReallocateDataSize();
        }
        else
        {
            // The saved slot count stands until EnterScene calls ReallocateDataSize.
            _sceneData = _sceneData[0].Split('|');
        }
    }

    /// <summary>
    /// 存一到 array 長度要依照內容來定義，例如有存一組坐標點就必須要有兩個長度，依此類推
    /// </summary>
    public void ReallocateDataSize()
    {
        string[] oldData = _sceneData;

        // sceneDataSize comes from the subclass; with 0, every getter returns its default and
        // every setter does nothing.
        _sceneData = new string[_stageSceneBase.sceneDataSize];
        if (oldData == null)
            return;
        // Copies the first entries up to the smaller of the new and old lengths; the rest stay
        // null.
        for (int i = 0; i < _sceneData.Length; i++)
        {
            if (i >= _sceneData.Length)
                break;
            if (i >= oldData.Length)
                break;
            _sceneData[i] = oldData[i];
        }
    }

    public void SetIntData(int index, int value)
    {
        SetStringData(index, value.ToString());
    }

    public void SetFloatData(int index, float value)
    {
        SetStringData(index, value.ToString());
    }

    public void SetBoolData(int index, bool value)
    {
        SetStringData(index, value.ToString());
    }

    public void SetCharData(int index, char value)
    {
        SetStringData(index, value.ToString());
    }

    public void SetStringData(int index, string value)
    {
        // A write with an index out of range is dropped without an error.
        if (index < 0 || index >= _sceneData.Length)
            return;
        _sceneData[index] = value;
    }

    public int GetIntData(int index, int defaultValue = 0)
    {
        // A missing, null or unparsable slot returns defaultValue, because int.TryParse of null
        // returns false.
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        int outValue;
        if (int.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    public float GetFloatData(int index, float defaultValue = 0)
    {
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        float outValue;
        if (float.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    public bool GetBoolData(int index, bool defaultValue = false)
    {
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        bool outValue;
        if (bool.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    public char GetCharData(int index, char defaultValue = '\0')
    {
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        char outValue;
        if (char.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    protected string GetStringData(int index, string defaultValue = null)
    {
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        if (_sceneData[index] != null)
            return _sceneData[index];
        return defaultValue;
    }

    #endregion
}
