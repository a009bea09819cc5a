/*
 * Raises attack for teammates of the listed attributes while merges touch the listed block types
 * during a drag. Each such merge event adds mergeFactor to a counter, up to mergeFactorMax, and at
 * once writes attackFactor plus the counter into each matching slot. OnStartDrag writes the same
 * sum, and OnEndDrag zeroes the counter so the next drag starts from attackFactor alone.
 */
using System.Collections.Generic;
using System.Linq;
using FSTower;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByAttributeAndBrick : BaseLeaderSkill
{
    private ProtectedTypes.floatProtected _attackFactor;
    private List<AttributeType> _attribute;
    private List<BlockType> _block;
    private ProtectedTypes.floatProtected mergeFactor;
    private ProtectedTypes.floatProtected mergeFactorMax;
    /// <summary>
    /// Bonus built up during the current drag. It is zeroed at the end of each drag.
    /// </summary>
    private ProtectedTypes.floatProtected counter = 0;
    public LS_BoostByAttributeAndBrick(List<AttributeType> attribute, ProtectedTypes.floatProtected attackFactor, List<BlockType> block, ProtectedTypes.floatProtected mergeFactor, ProtectedTypes.floatProtected mergeFactorMax)
    {
        _attribute = attribute;
        _attackFactor = attackFactor;
        _block = block;
        this.mergeFactor = mergeFactor;
        this.mergeFactorMax = mergeFactorMax;
        counter = 0;
    }

    public override void OnEnter()
    {
        FSTowerController.GetInstance().MergeFinishWithMergeGroupEvent += _MergeFinishWithMergeGroupEvent;
    }
    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishWithMergeGroupEvent -= _MergeFinishWithMergeGroupEvent;
    }

    void _MergeFinishWithMergeGroupEvent(MergeGroup merge)
    {
        if (IsContainsBlock(_block, merge.connectedNodes))
        {
            // A merge whose mainTypeCount is 1 adds nothing but still refreshes the factors below.
            if (merge.mainTypeCount != 1)
            {
                counter += this.mergeFactor;
            }
            // For example, with mergeFactor 0.5 and max 1.2, three counted merges give 0.5, then
            // 1.0, then 1.5, which is clamped to 1.2.
            if (counter > this.mergeFactorMax)
            {
                counter = this.mergeFactorMax;
            }
            UpdateFactor();
        }
    }

    public override void OnStartDrag()
    {
        UpdateFactor();
    }
    public override void OnEndDrag()
    {
        counter = 0;
    }

    /// <summary>
    /// Returns true at the first connected node whose type is in the target list. An empty node
    /// list returns false.
    /// </summary>
    bool IsContainsBlock(List<BlockType> targetBlock, List<BlockNode> connectedNodes)
    {
        foreach (var i in connectedNodes)
        {
            if (targetBlock.Contains(i.type))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 實際更新攻擊因子
    /// </summary>
    private void UpdateFactor()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);// 寫入屬性中的對象
            if (teammate != null && _attribute.Contains(teammate.Attribute))
            {
                if (teamMemberType == 0)
                { // 實際寫入因子
                    GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor + counter;
                }
                else if (teamMemberType == TeamMemberType.Ally)
                {
                    GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor + counter;
                }
                // Called inside the loop, once for each matching slot, right after that slot's
                // factor is written.
                AttackController.GetInstance().UpdateLeaderRatio();
            }

        }
    }
}
