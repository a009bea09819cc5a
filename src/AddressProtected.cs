/*
 * Exposes combat timing, combo and HP values as properties whose storage is a 60-slot MxByte4
 * array. Each property forwards to an abstract get/set pair, so a subclass alone decides which
 * slot holds which value and whether a setter also writes extra slots. blockDropRate is separate:
 * one protected float per block type.
 */
using MH;

public abstract class AddressProtected
{
    /// <summary>
    /// Bounds every subclass index: slots run from 0 to 59.
    /// </summary>
    const int ADDRESS_COUNT = 60;
    const int BLOCK_TYPE_COUNT = 13; // BlockType.Water .. BlockType.Cat

    /// <summary>
    /// Subclasses read and write these slots by fixed index, with getFloat/setFloat for float
    /// values and getInt/setInt for int values.
    /// </summary>
    protected MxByte4[] mxByte4 = new MxByte4[ADDRESS_COUNT];

    public protectedFloatArray blockDropRate = new protectedFloatArray(BLOCK_TYPE_COUNT);

    /// <summary>
    /// Each property is a plain pass-through, so switching subclass changes where values live but
    /// not the public API.
    /// </summary>
    public float CurrentDragTime { get { return GetCurrentDragTime(); } set { SetCurrentDragTime(value); } }
    public float CurrentMergeTime { get { return GetCurrentMergeTime(); } set { SetCurrentMergeTime(value); } }
    public float CurrentSkillTime { get { return GetCurrentSkillTime(); } set { SetCurrentSkillTime(value); } }
    public float CurrentFeverTime { get { return GetCurrentFeverTime(); } set { SetCurrentFeverTime(value); } }
    public float CurrentSkillDuration { get { return GetCurrentSkillDuration(); } set { SetCurrentSkillDuration(value); } }
    public float BasicDragTime { get { return GetBasicDragTime(); } set { SetBasicDragTime(value); } }
    public float MaxMergeTime { get { return GetMaxMergeTime(); } set { SetMaxMergeTime(value); } }
    public float MaxSkillTime { get { return GetMaxSkillTime(); } set { SetMaxSkillTime(value); } }
    public float MaxDiamondTime { get { return GetMaxDiamondTime(); } set { SetMaxDiamondTime(value); } }
    public float DiamondExtendDuration { get { return GetDiamondExtendDuration(); } set { SetDiamondExtendDuration(value); } }
    public float CurrentDiamondTime { get { return GetCurrentDiamondTime(); } set { SetCurrentDiamondTime(value); } }
    public int ComboCount { get { return GetComboCount(); } set { SetComboCount(value); } }
    public int CurrentComboChain { get { return GetCurrentComboChain(); } set { SetCurrentComboChain(value); } }
    public int ComboChainCount { get { return GetComboChainCount(); } set { SetComboChainCount(value); } }
    public int MaxComboChainCount { get { return GetMaxComboChainCount(); } set { SetMaxComboChainCount(value); } }
    public int CurrentHp { get { return GetCurrentHp(); } set { SetCurrentHp(value); } }

    /// <summary>
    /// A setter may write more than one slot while its getter reads only one, as AddressProtected1
    /// and AddressProtected2 do.
    /// </summary>
    protected abstract float GetCurrentDragTime();
    protected abstract void SetCurrentDragTime(float val);
    protected abstract float GetCurrentMergeTime();
    protected abstract void SetCurrentMergeTime(float val);
    protected abstract float GetCurrentSkillTime();
    protected abstract void SetCurrentSkillTime(float val);
    protected abstract float GetCurrentFeverTime();
    protected abstract void SetCurrentFeverTime(float val);
    protected abstract float GetCurrentSkillDuration();
    protected abstract void SetCurrentSkillDuration(float val);
    protected abstract float GetBasicDragTime();
    protected abstract void SetBasicDragTime(float val);
    protected abstract float GetMaxMergeTime();
    protected abstract void SetMaxMergeTime(float val);
    protected abstract float GetMaxSkillTime();
    protected abstract void SetMaxSkillTime(float val);
    protected abstract float GetMaxDiamondTime();
    protected abstract void SetMaxDiamondTime(float val);
    protected abstract float GetDiamondExtendDuration();
    protected abstract void SetDiamondExtendDuration(float val);
    protected abstract float GetCurrentDiamondTime();
    protected abstract void SetCurrentDiamondTime(float val);
    protected abstract int GetComboCount();
    protected abstract void SetComboCount(int val);
    protected abstract int GetCurrentComboChain();
    protected abstract void SetCurrentComboChain(int val);
    protected abstract int GetComboChainCount();
    protected abstract void SetComboChainCount(int val);
    protected abstract int GetMaxComboChainCount();
    protected abstract void SetMaxComboChainCount(int val);
    protected abstract int GetCurrentHp();
    protected abstract void SetCurrentHp(int val);
}
