/*
 * Holds the state of one tower block: its type, heal level and energy, mark flag, status with a
 * countdown, and the number of merges it still needs. CreateFromType turns a requested type into a
 * new property. It resolves the Good and Bad categories to concrete types and sets the countdown
 * and merge count from FSTowerSettings. UpdateFromOther and DeepClone copy the protected fields
 * and status between instances. SaveData and LoadData write and read the same eight values through
 * Restore under per-index keys.
 */
using AntiCheatTools;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;
using System;
using UnityEngine;

[Serializable]
public class TowerBlockProperty
{
    public enum BombState { Normal, Exploding }
    ProtectedTypes.intProtected _type;
    ProtectedTypes.intProtected _healLevel = 1;
    bool _isMarked;
    public BlockStatus status;
    ProtectedTypes.intProtected _statusEffectState = 0;
    ProtectedTypes.floatProtected _statusCountDown = 0.0f;
    /// <summary>
    /// Stored as 1 or 0; while it is 0, the StatusCountDown setter ignores writes.
    /// </summary>
    ProtectedTypes.intProtected _isStatusCountDownUpdate = 1;
    ProtectedTypes.intProtected _needMergeCount = 1;
    ProtectedTypes.intProtected _currentNeedMergeCount = 1;
    ProtectedTypes.intProtected _energy;
    public bool isInsertDrop = false;

    public BlockType type
    {
        get { return (BlockType)(int)_type; }
        set { _type = (int)value; }
    }

    public int healLevel
    {
        get { return _healLevel; }
        set { _healLevel = value; }
    }

    public bool isMarked
    {
        get { return _isMarked; }
        set { _isMarked = value; }
    }

    public int StatusEffectState
    {
        get { return _statusEffectState; }
        set { _statusEffectState = value; }
    }

    public float StatusCountDown
    {
        get { return _statusCountDown; }
        set
        {
            if (!IsStatusCountDownUpdate)
                return;
            _statusCountDown = value;
        }
    }

    public bool IsStatusCountDownUpdate
    {
        get { return _isStatusCountDownUpdate == 1; }
        set { _isStatusCountDownUpdate = value ? 1 : 0; }
    }


    //每次消除要消除的次数
    public int needMergeCount
    {
        get { return _needMergeCount; }
        set { _needMergeCount = value; }
    }

    //当前还需要消除的次数
    public int currentNeedMergeCount
    {
        get { return _currentNeedMergeCount; }
        set { _currentNeedMergeCount = value; }
    }

    public int energy
    {
        get { return _energy; }
        set { _energy = value; }
    }

    /// <summary>
    /// Combines level and energy into one value; for example, healLevel 2 and energy 3 give 23.
    /// </summary>
    public int healRank
    {
        get { return healLevel * 10 + energy; }
    }

    /// <summary>
    /// Bad and Good are replaced by a random entry from the matching settings array, drawn from the
    /// NORMAL stream. Bombs start with status Bomb and a countdown of 3, heal blocks get 0.5, and
    /// all other types get 0.
    /// </summary>
    public static TowerBlockProperty CreateFromType(BlockType type)
    {
        TowerBlockProperty property = new TowerBlockProperty();

        if (type == BlockType.Bad)
        {
            type = FSTower.FSTowerSettings.BAD_BLOCK_DEFINE[Rand.Range(0, FSTower.FSTowerSettings.BAD_BLOCK_DEFINE.Length, Rand.NORMAL)];
        }
        else if (type == BlockType.Good)
        {
            type = FSTower.FSTowerSettings.GOOD_BLOCK_DEFINE[Rand.Range(0, FSTower.FSTowerSettings.GOOD_BLOCK_DEFINE.Length, Rand.NORMAL)];
        }
        
        property.type = type;
        if (type == BlockType.Bomb)
        {
            property.status = BlockStatus.Bomb;
            property.StatusCountDown = 3;
        }
        else
        {
            property.status = BlockStatus.Normal;
            property.StatusCountDown = 0;
        }

        if (type == BlockType.Heal)
        {
            property.StatusCountDown = 0.5f;
        }

        // Types outside 0 to 12 use entry 0 of BRICK_MERGE_COUNT. needMergeCount keeps its default
        // of 1.
        int typeInt = (int)type;
        if (typeInt < 0 || typeInt >= 13)
            typeInt = 0;
        
        property.currentNeedMergeCount = FSTower.FSTowerSettings.BRICK_MERGE_COUNT[typeInt];
    
        return property;
    }

    /// <summary>
    /// Copies the backing fields directly, so the StatusCountDown guard is bypassed; isInsertDrop
    /// is not copied.
    /// </summary>
    public void UpdateFromOther(TowerBlockProperty other)
    {
        _type = other._type;
        _healLevel = other._healLevel;
        _isMarked = other._isMarked;
        status = other.status;

        _statusEffectState = other._statusEffectState;
        _statusCountDown = other._statusCountDown;
        _isStatusCountDownUpdate = other._isStatusCountDownUpdate;
        _needMergeCount = other._needMergeCount;
        _currentNeedMergeCount = other._currentNeedMergeCount;
        _energy = other._energy;
    }

    /// <summary>
    /// Builds a new instance with the same ten backing values; isInsertDrop keeps its default of
    /// false.
    /// </summary>
    public TowerBlockProperty DeepClone()
    {
        return new TowerBlockProperty()
        {
            _type = this._type,
            _healLevel = _healLevel,
            _isMarked = _isMarked,
            status = this.status,

            _statusEffectState = this._statusEffectState,
            _statusCountDown = _statusCountDown,
            _isStatusCountDownUpdate = _isStatusCountDownUpdate,
            _needMergeCount = _needMergeCount,
            _currentNeedMergeCount = _currentNeedMergeCount,
            _energy = _energy
        };
    }

    /// <summary>
    /// Each key is the given prefix, a field suffix and the index; for example, prefix "t" with idx
    /// 4 reads "tfa#[4]". Keys must match SaveData. StatusCountDown goes through its setter, so it
    /// is not applied while IsStatusCountDownUpdate is false. needMergeCount and the update flag
    /// are not stored.
    /// </summary>
    public void LoadData(string key, int idx)
    {
        Restore restore = Restore.GetInstance();
        
        type = restore.LoadData<BlockType>("Parse5", key + "fa#[" + idx + "]");
        healLevel = restore.LoadData<int>("Parse5", key + "fb#[" + idx + "]");
        isMarked = restore.LoadData<bool>("Parse5", key + "fc#[" + idx + "]");
        status = restore.LoadData<BlockStatus>("Parse5", key + "fd#[" + idx + "]");
        StatusEffectState = restore.LoadData<int>("Parse5", key + "fe#[" + idx + "]");
        StatusCountDown = restore.LoadData<float>("Parse5", key + "ff#[" + idx + "]");
        currentNeedMergeCount = restore.LoadData<int>("Parse5", key + "fg#[" + idx + "]");
        energy = restore.LoadData<int>("Parse5", key + "fh#[" + idx + "]");
    }

    public void SaveData(string key, int idx)
    {
        Restore restore = Restore.GetInstance();
        
        restore.AddData("Parse5", key + "fa#[" + idx + "]", type);
        restore.AddData("Parse5", key + "fb#[" + idx + "]", healLevel);
        restore.AddData("Parse5", key + "fc#[" + idx + "]", isMarked);
        restore.AddData("Parse5", key + "fd#[" + idx + "]", status);
        restore.AddData("Parse5", key + "fe#[" + idx + "]", StatusEffectState);
        restore.AddData("Parse5", key + "ff#[" + idx + "]", StatusCountDown);
        restore.AddData("Parse5", key + "fg#[" + idx + "]", currentNeedMergeCount);
        restore.AddData("Parse5", key + "fh#[" + idx + "]", energy);
    }

}
