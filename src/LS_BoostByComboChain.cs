/*
 * Leader skill whose attack factor for listed-attribute teammates grows with the merge chain. Each
 * drag resets the factor to 1. Each merge whose chain count reaches the threshold sets a factor
 * that climbs by one step per extra chain, up to a cap.
 */
using System.Collections.Generic;
using FSTower;
using UnityEngine;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByComboChain : BaseLeaderSkill
{
    private List<AttributeType> _attribute;
    private ProtectedTypes.intProtected _chain;
    private ProtectedTypes.floatProtected _attackFactor;
    private ProtectedTypes.floatProtected _attackFactorMax;
    private ProtectedTypes.floatProtected _attackFactorStep;

    public LS_BoostByComboChain(List<AttributeType> attribute, int chain, float attackFactor, float attackFactorMax, float attackFactorStep)
    {
        _attribute = attribute;
        _chain = chain;
        _attackFactor = attackFactor;
        _attackFactorMax = attackFactorMax;
        _attackFactorStep = attackFactorStep;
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
        _SetFactor(1f);
    }

    private void _MergeFinish(object sender, MergeFinishEventArgs e)
    {
        int chainCount = FSTowerController.GetInstance().stat.chainCount;
        if (chainCount >= _chain)
        {
            // With chain 3, factor 1.5, step 0.25 and max 2.5, a count of 3 gives 1.5, 5 gives
            // 2.0, and 8 caps at 2.5. Below the threshold the last set factor stays.
            _SetFactor(Mathf.Min(_attackFactorMax, _attackFactor + (chainCount - _chain) * _attackFactorStep));
        }
    }

    private void _SetFactor(float factor)
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null && _attribute != null && _attribute.Contains(teammate.Attribute))
            {
                // Member type 0 writes leader factors and Ally writes partner factors; other types
                // are left alone.
                if (teamMemberType == 0) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = factor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = factor;
            }
        }
    }
}
