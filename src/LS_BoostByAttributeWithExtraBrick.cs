/*
 * Leader skill that raises attack for teammates of the listed attributes and can drop extra bricks
 * after merges. OnEnter and OnExit subscribe and unsubscribe the merge handler and must be paired.
 * Each drag resets the per-drag brick count and rewrites attack factors; each qualifying merge
 * then rolls for one extra brick, up to the maximum.
 */
using System.Collections.Generic;
using FSTower;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByAttributeWithExtraBrick : BaseLeaderSkill
{
    private List<AttributeType> _attribute;
    private ProtectedTypes.floatProtected _attackFactor;
    private List<BlockType> _block;
    private ProtectedTypes.intProtected _brickCount;
    /// <summary>
    /// Protected so subclasses can place this block type differently.
    /// </summary>
    protected BlockType _extraBrick;
    private ProtectedTypes.floatProtected _chance;
    private ProtectedTypes.intProtected _maxAmount;
    private int _amount;

    public LS_BoostByAttributeWithExtraBrick(List<AttributeType> attribute, float attackFactor, List<BlockType> block, int brickCount, BlockType extraBrick, float chance, int maxAmount)
    {
        _attribute = attribute;
        _attackFactor = attackFactor;
        _block = block;
        _brickCount = brickCount;
        _extraBrick = extraBrick;
        _chance = chance;
        _maxAmount = maxAmount;
    }

    public override void OnEnter()
    {
        FSTowerController.GetInstance().MergeFinishEvent += _MergeFinish;
    }

    public override void OnExit()
    {
        FSTowerController.GetInstance().MergeFinishEvent -= _MergeFinish;
    }

    public override void OnStartDrag()
    {
        _amount = 0;
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null && _attribute != null && _attribute.Contains(tm.Attribute))
            {
                // Only FullPlayerLeader and Ally write a factor; other member types change nothing
                // here.
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
            }
        }
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        // All must hold: not in Fever, the merged type is listed, at least _brickCount bricks,
        // under the cap, and a roll below _chance. With chance 0.3 and maxAmount 2, at most two
        // bricks are added per drag.
        if (BaseSingleton<BattleController>.GetInstance().state != BattleState.Fever &&
            _block != null && _block.Contains(e.mainBlockType) && e.mainBlockCount >= _brickCount &&
            _amount < _maxAmount && Rand.Range(0f, 1f, Rand.SKILL) < _chance)
        {
            _amount++;
            _AddExtraBrick();
        }
    }

    protected virtual void _AddExtraBrick()
    {
        _InsertBrick(_extraBrick);
    }
}
