/*
 * An abstract scene component that keeps scene values in a string array and saves them as one
 * '|'-joined string under the same Restore key pair that StageSceneData uses. Awake and OnDestroy
 * forward to virtual hooks. The private underscore methods choose between restoring and entering,
 * and save before the end-of-path hook runs. Load or SetDataSize must run before any getter or
 * setter, since each of them reads the array's length.
 */
using System;

using UnityEngine;

public abstract class SceneBase : MonoBehaviour
{
    #region Private Fields

    private string[] _sceneData;

    #endregion

    #region Public/Protected/Private Methods

    private void Awake()
    {
        OnInit();
    }

    private void OnDestroy()
    {
        OnSceneDestroy();
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnSceneDestroy() { }

    protected virtual void OnEnterSceneEvent(int enterWave) { }

    protected virtual void OnStartCamPathEvent(int fromWave, int toWave) { }

    protected virtual void OnCamPathEvent(int fromWave, int toWave) { }

    protected virtual void OnEndCamPathEvent() { }

    protected virtual void OnRestore() { }

    private void _OnEnterSceneEvent(int enterWave)
    {
        // The restore path needs both Restore flags; it loads the saved data and runs OnRestore in
        // place of OnEnterSceneEvent.
        if (Restore.GetInstance().isRunRestore && Restore.GetInstance().isInitBattle)
        {
            _OnRestore();
        }
        else
        {
            OnEnterSceneEvent(enterWave);
        }
    }

    private void _OnEndCamPathEvent()
    {
        // Saved first, so the stored string holds the state from before the subclass end hook
        // runs.
        Save();
        OnEndCamPathEvent();
    }

    private void _OnRestore()
    {
        Load();
        OnRestore();
    }

    protected void Save()
    {
        // Values must not contain '|': a value "a|b" at index 0 would load back as two entries and
        // shift every later index; null entries join as empty strings.
        string data = string.Join("|", _sceneData);
        Restore.GetInstance().AddData("Parse5", "ta#", data, false);
    }

    protected void Load()
    {
        _sceneData = new string[1];
        _sceneData[0] = Restore.GetInstance().LoadData<string>("Parse5", "ta#", null);
        // Split gives one entry per saved slot, so "3|True" gives two entries.
        _sceneData = _sceneData[0].Split('|');
    }

    protected void SetDataSize(int size)
    {
        string[] oldData = _sceneData;

        // Keeps the first entries up to the smaller of size and the old length, and leaves the
        // rest null; for example, an old length of 3 and a size of 2 keep entries 0 and 1.
        _sceneData = new string[size];
        if (oldData == null)
            return;
        for (int i = 0; i < _sceneData.Length; i++)
        {
            if (i >= _sceneData.Length)
                break;
            if (i >= oldData.Length)
                break;
            _sceneData[i] = oldData[i];
        }
    }

    protected void SetIntData(int index, int value)
    {
        SetStringData(index, value.ToString());
    }

    protected void SetFloatData(int index, float value)
    {
        SetStringData(index, value.ToString());
    }

    protected void SetBoolData(int index, bool value)
    {
        SetStringData(index, value.ToString());
    }

    protected void SetCharData(int index, char value)
    {
        SetStringData(index, value.ToString());
    }

    protected void SetStringData(int index, string value)
    {
        if (index < 0 || index >= _sceneData.Length)
            return;
        _sceneData[index] = value;
    }

    protected int GetIntData(int index, int defaultValue = 0)
    {
        // An index out of range or an unparsable slot gives defaultValue, so a new empty slot
        // reads as the default.
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        int outValue;
        if (int.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    protected float GetFloatData(int index, float defaultValue = 0)
    {
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        float outValue;
        if (float.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    protected bool GetBoolData(int index, bool defaultValue = false)
    {
        if (index < 0 || index >= _sceneData.Length)
            return defaultValue;
        bool outValue;
        // bool.ToString writes "True" or "False", and bool.TryParse reads either back.
        if (bool.TryParse(_sceneData[index], out outValue))
            return outValue;
        return defaultValue;
    }

    protected char GetCharData(int index, char defaultValue = '\0')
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
