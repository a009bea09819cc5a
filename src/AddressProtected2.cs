/// <summary>
/// Same layout as AddressProtected1, with a different slot for each value. All index constants are
/// distinct and below 60. Floats use getFloat/setFloat and ints use getInt/setInt. The setters for
/// current drag time, basic drag time, max merge time and max skill time also copy the value into a
/// second slot that their getters do not read. For example, setting MaxMergeTime to 4 writes 4 to
/// slots 11 and 36, and reading it returns slot 11.
/// </summary>
public class AddressProtected2 : AddressProtected
{
    const int ADDRESS_INDEX_CURRENT_DRAG_TIME = 58;
    const int ADDRESS_INDEX_CURRENT_MERGE_TIME = 8;
    const int ADDRESS_INDEX_CURRENT_SKILL_TIME = 15;
    const int ADDRESS_INDEX_CURRENT_FEVER_TIME = 1;
    const int ADDRESS_INDEX_CURRENT_SKILL_DURATION = 39;
    const int ADDRESS_INDEX_BASIC_DRAG_TIME = 28;
    const int ADDRESS_INDEX_MAX_MERGE_TIME = 11;
    const int ADDRESS_INDEX_MAX_SKILL_TIME = 44;
    const int ADDRESS_INDEX_MAX_DIAMOND_TIME = 7;
    const int ADDRESS_INDEX_DIAMOND_EXTEND_DURATION = 47;
    const int ADDRESS_INDEX_COMBO_COUNT = 41;
    const int ADDRESS_INDEX_MAX_COMBO_CHAIN_COUNT = 22;
    const int ADDRESS_INDEX_CURRENT_COMBO_CHAIN = 5;
    const int ADDRESS_INDEX_COMBO_CHAIN_COUNT = 14;
    const int ADDRESS_INDEX_CURRENT_DIAMOND_TIME = 17;
    const int ADDRESS_INDEX_CURRENT_HP = 3;
    const int ADDRESS_INDEX_BASIC_DRAG_TIME_SECOND = 20;
    const int ADDRESS_INDEX_MAX_MERGE_TIME_SECOND = 38;
    const int ADDRESS_INDEX_MAX_SKILL_TIME_SECOND = 53;
    const int ADDRESS_INDEX_DRAG_EXTEND_ = 35;
    const int ADDRESS_INDEX_CURRENT_DRAG_TIME_SECOND = 27;
    const int ADDRESS_INDEX_MERGE_EXTEND_ = 52;
    const int ADDRESS_INDEX_BASIC_MERGE_TIME = 36;
    const int ADDRESS_INDEX_SKILL_EXTEND_ = 56;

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
