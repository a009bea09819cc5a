/*
 * Heals the team through AttackController when a merge credited to this skill meets one of up to
 * three triggers. The triggers are a merge of at least three bricks, a merge of at least five
 * bricks, or every Nth qualifying merge. The main-block option limits counting to blocks that
 * match the owner's attribute, a list built at round start. Heal size depends on the magnitude
 * type and on the manager's current eliminate type, with higher tiers adding a fixed bonus. The
 * brick and merge tallies are saved and restored under the caller's key.
 */
using System.Collections.Generic;
using FSTower;

public class ELS_Heal : BaseEliminateSkill
{
    private SkillMagnitudeType _type;
    private AntiCheatTools.ProtectedTypes.floatProtected _healRatio;
    private bool _isMerge3;
    private bool _isMerge5;
    private bool _isMainBlock;
    private List<BlockType> _mainBlock;
    private AntiCheatTools.ProtectedTypes.intProtected _comboCount;
    private bool _isAccumulate;
    private AntiCheatTools.ProtectedTypes.intProtected _accumulateBrickCount;
    private AntiCheatTools.ProtectedTypes.intProtected _accumulateCombo;

    /// <summary>
    /// healRatio is the base value before any tier bonus. A comboCount of zero or less turns off
    /// the Nth-merge trigger.
    /// </summary>
    public ELS_Heal(SkillMagnitudeType type, float healRatio, bool isEliminate3, bool isEliminate5, bool isMainBlock, int comboCount, bool isAccumulate)
    {
        _type = type;
        _healRatio = healRatio;
        _isMerge3 = isEliminate3;
        _isMerge5 = isEliminate5;
        _isMainBlock = isMainBlock;
        _comboCount = comboCount;
        _isAccumulate = isAccumulate;
        _accumulateBrickCount = 0;
        _accumulateCombo = 0;
        eliminateSkillType = 3;
        eliminateSkillIcon = 2;
        eliminateSkillBonus = 0;

        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    public override void OnStartRound()
    {
        if (_isMainBlock)
        {
            _mainBlock = GameUtils.AttributeTypeToBlockType(owner.Attribute);
        }
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        if (e.eliminateSkillUnderEffect == this &&
            BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever)
        {
            if (_isMerge3 &&
                (!_isMainBlock || _mainBlock.Contains(e.mainBlockType)))
            {
                if (!_isAccumulate)
                {
                    if (e.mainBlockCount >= 3)
                    {
                        _Heal();
                    }
                }
                else
                {
                    // Heals at most once per merge here. A 7-brick merge from an empty tally heals
                    // once and carries 4 forward.
                    _accumulateBrickCount += e.mainBlockCount;

                    if (_accumulateBrickCount >= 3)
                    {
                        _Heal();

                        _accumulateBrickCount -= 3;
                    }
                }
            }

            if (_isMerge5 && 
                (!_isMainBlock || _mainBlock.Contains(e.mainBlockType)))
            {
                if (!_isAccumulate)
                {
                    if (e.mainBlockCount >= 5)
                    {
                        _Heal();
                    }
                }
                else
                {
                    // Shares the tally with the three-brick branch, so with both triggers on, this
                    // check also sees bricks already counted there.
                    _accumulateBrickCount += e.mainBlockCount;

                    if (_accumulateBrickCount >= 5)
                    {
                        _Heal();

                        _accumulateBrickCount -= 5;
                    }
                }
            }

            if (_comboCount > 0 &&
                (!_isMainBlock || _mainBlock.Contains(e.mainBlockType)))
            {
                // Counts qualifying merges, not bricks, and heals at most once per merge.
                _accumulateCombo++;

                if (_accumulateCombo >= _comboCount)
                {
                    _Heal();

                    _accumulateCombo -= _comboCount;
                }
            }
        }
    }

    private void _Heal()
    {
        // Ratio heals through AssignHealByRecover and MaxRatio through AssignHealByPercentage. Any
        // other magnitude type heals nothing.
        switch (_type)
        {
            case SkillMagnitudeType.Ratio:
                // Each tier above Bronze adds a fixed amount to the base ratio. With 0.5, Silver
                // passes 0.65, Gold 0.8 and Diamond 1.0. Any other eliminate type heals nothing.
                switch (manager.eliminateType)
                {
                    case BlockType.Bronze:
                        AttackController.GetInstance().AssignHealByRecover(_healRatio);
                        break;
                    case BlockType.Silver:
                        AttackController.GetInstance().AssignHealByRecover(_healRatio + 0.15f);
                        break;
                    case BlockType.Gold:
                        AttackController.GetInstance().AssignHealByRecover(_healRatio + 0.3f);
                        break;
                    case BlockType.Diamond:
                        AttackController.GetInstance().AssignHealByRecover(_healRatio + 0.5f);
                        break;
                }
                break;
            case SkillMagnitudeType.MaxRatio:
                // The tier bonuses here are smaller. With 0.05, Silver passes 0.06, Gold 0.07 and
                // Diamond 0.08.
                switch (manager.eliminateType)
                {
                    case BlockType.Bronze:
                        AttackController.GetInstance().AssignHealByPercentage(_healRatio);
                        break;
                    case BlockType.Silver:
                        AttackController.GetInstance().AssignHealByPercentage(_healRatio + 0.01f);
                        break;
                    case BlockType.Gold:
                        AttackController.GetInstance().AssignHealByPercentage(_healRatio + 0.02f);
                        break;
                    case BlockType.Diamond:
                        AttackController.GetInstance().AssignHealByPercentage(_healRatio + 0.03f);
                        break;
                }
                break;
        }
    }

    public override void SaveParameter(string key)
    {
        base.SaveParameter(key);

        List<object> list = new List<object>();
        list.Add((int)_accumulateBrickCount);
        list.Add((int)_accumulateCombo);

        // Order matters: loading reads index 0 as the brick tally and index 1 as the merge tally.
        Restore.GetInstance().AddData("Parse5", key + "kg#", ObjectSerializer.SerializeObject(list));
    }

    public override void LoadParameter(string key)
    {
        base.LoadParameter(key);

        string listString = Restore.GetInstance().LoadData<string>("Parse5", key + "kg#");
        // An empty stored string leaves both tallies at their current values.
        if (listString != string.Empty)
        {
            List<object> list = ObjectSerializer.DeserializeObject<List<object>>(listString);
            _accumulateBrickCount = (int)list[0];
            _accumulateCombo = (int)list[1];
        }
    }
}
