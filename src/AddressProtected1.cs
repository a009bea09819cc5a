/// <summary>
/// Maps each AddressProtected value to its own slot of the 60-entry mxByte4 array. Floats go
/// through getFloat/setFloat and ints through getInt/setInt. Every index constant is distinct and
/// below 60, so no two values share a slot. The setters for current drag time, basic drag time, max
/// merge time and max skill time also copy the value into a second slot, but their getters read
/// only the first. For example, setting CurrentDragTime to 2.5 writes 2.5 to slots 28 and 5, and
/// reading it returns slot 28.
/// </summary>
public class AddressProtected1 : AddressProtected
{
    const int ADDRESS_INDEX_CURRENT_DRAG_TIME = 28;
    const int ADDRESS_INDEX_CURRENT_MERGE_TIME = 55;
    const int ADDRESS_INDEX_CURRENT_SKILL_TIME = 35;
    const int ADDRESS_INDEX_CURRENT_FEVER_TIME = 54;
    const int ADDRESS_INDEX_CURRENT_SKILL_DURATION = 49;
    const int ADDRESS_INDEX_BASIC_DRAG_TIME = 29;
    const int ADDRESS_INDEX_MAX_MERGE_TIME = 59;
    const int ADDRESS_INDEX_MAX_SKILL_TIME = 32;
    const int ADDRESS_INDEX_MAX_DIAMOND_TIME = 37;
    const int ADDRESS_INDEX_DIAMOND_EXTEND_DURATION = 12;
    const int ADDRESS_INDEX_COMBO_COUNT = 11;
    const int ADDRESS_INDEX_MAX_COMBO_CHAIN_COUNT = 52;
    const int ADDRESS_INDEX_CURRENT_COMBO_CHAIN = 30;
    const int ADDRESS_INDEX_COMBO_CHAIN_COUNT = 40;
    const int ADDRESS_INDEX_CURRENT_DIAMOND_TIME = 39;
    const int ADDRESS_INDEX_CURRENT_HP = 58;
    const int ADDRESS_INDEX_BASIC_DRAG_TIME_SECOND = 6;
    const int ADDRESS_INDEX_MAX_MERGE_TIME_SECOND = 53;
    const int ADDRESS_INDEX_MAX_SKILL_TIME_SECOND = 19;
    const int ADDRESS_INDEX_DRAG_EXTEND_ = 9;
    const int ADDRESS_INDEX_CURRENT_DRAG_TIME_SECOND = 5;
    const int ADDRESS_INDEX_MERGE_EXTEND_ = 34;
    const int ADDRESS_INDEX_BASIC_MERGE_TIME = 2;
    const int ADDRESS_INDEX_SKILL_EXTEND_ = 25;

    #region override
    protected override float GetCurrentDragTime()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_DRAG_TIME].getFloat();
    }

    protected override void SetCurrentDragTime(float val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_DRAG_TIME].setFloat(val);
        mxByte4[ADDRESS_INDEX_CURRENT_DRAG_TIME_SECOND].setFloat(val);
    }

    protected override float GetCurrentMergeTime()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_MERGE_TIME].getFloat();
    }

    protected override void SetCurrentMergeTime(float val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_MERGE_TIME].setFloat(val);
    }

    protected override float GetCurrentSkillTime()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_SKILL_TIME].getFloat();
    }

    protected override void SetCurrentSkillTime(float val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_SKILL_TIME].setFloat(val);
    }

    protected override float GetCurrentFeverTime()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_FEVER_TIME].getFloat();
    }

    protected override void SetCurrentFeverTime(float val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_FEVER_TIME].setFloat(val);
    }

    protected override float GetCurrentSkillDuration()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_SKILL_DURATION].getFloat();
    }

    protected override void SetCurrentSkillDuration(float val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_SKILL_DURATION].setFloat(val);
    }

    protected override float GetBasicDragTime()
    {
        return mxByte4[ADDRESS_INDEX_BASIC_DRAG_TIME].getFloat();
    }

    protected override void SetBasicDragTime(float val)
    {
        mxByte4[ADDRESS_INDEX_BASIC_DRAG_TIME].setFloat(val);
        mxByte4[ADDRESS_INDEX_DRAG_EXTEND_].setFloat(val);
    }

    protected override float GetMaxMergeTime()
    {
        return mxByte4[ADDRESS_INDEX_MAX_MERGE_TIME].getFloat();
    }

    protected override void SetMaxMergeTime(float val)
    {
        mxByte4[ADDRESS_INDEX_MAX_MERGE_TIME].setFloat(val);
        mxByte4[ADDRESS_INDEX_BASIC_MERGE_TIME].setFloat(val);
    }

    protected override float GetMaxSkillTime()
    {
        return mxByte4[ADDRESS_INDEX_MAX_SKILL_TIME].getFloat();
    }

    protected override void SetMaxSkillTime(float val)
    {
        mxByte4[ADDRESS_INDEX_MAX_SKILL_TIME].setFloat(val);
        mxByte4[ADDRESS_INDEX_SKILL_EXTEND_].setFloat(val);
    }

    protected override float GetMaxDiamondTime()
    {
        return mxByte4[ADDRESS_INDEX_MAX_DIAMOND_TIME].getFloat();
    }

    protected override void SetMaxDiamondTime(float val)
    {
        mxByte4[ADDRESS_INDEX_MAX_DIAMOND_TIME].setFloat(val);
    }

    protected override float GetDiamondExtendDuration()
    {
        return mxByte4[ADDRESS_INDEX_DIAMOND_EXTEND_DURATION].getFloat();
    }

    protected override void SetDiamondExtendDuration(float val)
    {
        mxByte4[ADDRESS_INDEX_DIAMOND_EXTEND_DURATION].setFloat(val);
    }

    protected override int GetComboCount()
    {
        return mxByte4[ADDRESS_INDEX_COMBO_COUNT].getInt();
    }

    protected override int GetCurrentComboChain()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_COMBO_CHAIN].getInt();
    }

    protected override void SetCurrentComboChain(int val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_COMBO_CHAIN].setInt(val);
    }

    protected override int GetComboChainCount()
    {
        return mxByte4[ADDRESS_INDEX_COMBO_CHAIN_COUNT].getInt();
    }

    protected override void SetComboChainCount(int val)
    {
        mxByte4[ADDRESS_INDEX_COMBO_CHAIN_COUNT].setInt(val);
    }

    protected override int GetMaxComboChainCount()
    {
        return mxByte4[ADDRESS_INDEX_MAX_COMBO_CHAIN_COUNT].getInt();
    }

    protected override void SetMaxComboChainCount(int val)
    {
        mxByte4[ADDRESS_INDEX_MAX_COMBO_CHAIN_COUNT].setInt(val);
    }

    protected override int GetCurrentHp()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_HP].getInt();
    }

    protected override void SetCurrentHp(int val)
    {
        mxByte4[ADDRESS_INDEX_CURRENT_HP].setInt(val);
    }

    protected override void SetComboCount(int val)
    {
        mxByte4[ADDRESS_INDEX_COMBO_COUNT].setInt(val);
    }
    
    protected override float GetCurrentDiamondTime()
    {
        return mxByte4[ADDRESS_INDEX_CURRENT_DIAMOND_TIME].getFloat();
    }

    protected override void SetCurrentDiamondTime(float val)
    {

        mxByte4[ADDRESS_INDEX_CURRENT_DIAMOND_TIME].setFloat(val);
    }

    #endregion
}
