/*
 * Raises the team's attack factor during a drag in step with how many blocks of the listed types
 * get assigned. OnEnter and OnExit add and remove the handler on the attack controller's block
 * event. OnStartDrag zeroes the count and writes the starting factor. Each matching assignment
 * then adds its block count and rewrites the factor for every occupied team slot.
 */
using System.Collections.Generic;
using UnityEngine;
using AntiCheatTools.ProtectedTypes;

public class LS_BoostByEliminateBrick : BaseLeaderSkill
{
    List<BlockType> _block;
    floatProtected _attackFactorStep;
    floatProtected _attackFactorMax;
    intProtected _count;

    public LS_BoostByEliminateBrick(List<BlockType> block, float attackFactorStep, float attackFactorMax)
    {
        _block = block;
        _attackFactorStep = attackFactorStep;
        _attackFactorMax = attackFactorMax;
    }

    public override void OnEnter()
    {
        AttackController.GetInstance().AssignBlockEvent += OnAssignBlock;
    }

    public override void OnExit()
    {
        AttackController.GetInstance().AssignBlockEvent -= OnAssignBlock;
    }

    public override void OnStartDrag()
    {
        _count = 0;
        _SetFactor();
    }

    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        // A null block list never matches, so the factor stays at the value set when the drag
        // started.
        if (_block != null && _block.Contains(e.mainBlockType))
        {
            _count += e.mainBlockCount;
            _SetFactor();
        }
    }

    private void _SetFactor()
    {
        // Linear growth capped at the maximum. With step 0.1 and max 2, a count of 4 gives 1.4, 15
        // gives min(2, 2.5) = 2, and zero gives 1.
        float factor = Mathf.Min(_attackFactorMax, 1 + _count * _attackFactorStep);
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = factor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = factor;
            }
        }
    }
}
