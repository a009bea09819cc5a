/*
 * Leader skill that changes drag time, gives every occupied slot a flat attack factor at drag
 * start, and turns qualifying merges into double upgrades. SkillTrigger takes the enhancer
 * returned by the base skill and, for matching blocks, sets merge level 2 with this skill's level
 * limit.
 */
using AntiCheatTools.ProtectedTypes;

using System.Collections.Generic;

public class LS_DoubleUpgrade : BaseLeaderSkill
{
    floatProtected _reduceTime;
    floatProtected _attackFactor;
    List<BlockType> _targetBlock;
    intProtected _mergeLevelLimit;

    public LS_DoubleUpgrade(float reduceFactor, float attackFactor, List<BlockType> targetBlock = null, int limitBrickCount = 0)
    {
        _reduceTime = reduceFactor;
        _attackFactor = attackFactor;
        _mergeLevelLimit = limitBrickCount;
        _targetBlock = targetBlock;
    }

    public override void OnEnter()
    {
        RoundTimeController.GetInstance().SetReducedDragTime(_reduceTime);
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    public override void OnExit()
    {
        // Undoes OnEnter by passing the same amount negated, so each OnEnter must be paired with
        // exactly one OnExit.
        RoundTimeController.GetInstance().SetReducedDragTime(-_reduceTime);
        RoundTimeController.GetInstance().InitCurrentDragTime();
    }

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
            }
        }
    }

    public override FSTower.MergeEnhancer SkillTrigger(FSTower.MergeEnhancer mergeEnhancer)
    {
        mergeEnhancer = base.SkillTrigger(mergeEnhancer);
        // A null or empty block list matches every block.
        if (_targetBlock == null || _targetBlock.Count == 0 ||
            _targetBlock.Contains(mergeEnhancer.MergeBlock))
        {
            // Overrides when the merge is still at level 1 or the existing limit is higher. For
            // example, an incoming limit of 5 against ours of 3 becomes 3, while an incoming level
            // 2 with limit 2 is left as it is.
            if (mergeEnhancer.MergeLevel == 1 || mergeEnhancer.MergeLevelLimit > _mergeLevelLimit)
            {
                mergeEnhancer.MergeLevelLimit = _mergeLevelLimit;
                mergeEnhancer.MergeLevel = 2;
            }
        }
        return mergeEnhancer;
    }
}
