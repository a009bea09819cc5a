/*
 * Leader skill that scales HP, recovery and attack for teammates of the listed attributes and
 * heals the team after enemy skills. SetStat sets the stat factors, and each drag sets the attack
 * factors. Heart assignments of three or more add to a heal pool; OnEnemySkillEnd applies the pool
 * as it stands, and only OnStartRound empties it.
 */
using System.Collections.Generic;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByAttributeWithHealBrick : BaseLeaderSkill
{
    private List<AttributeType> _attribute;
    private ProtectedTypes.floatProtected _hpFactor;
    private ProtectedTypes.floatProtected _attackFactor;
    private ProtectedTypes.floatProtected _recoverFactor;
    private ProtectedTypes.floatProtected _healFactor;
    private ProtectedTypes.intProtected _healAmount;

    public LS_BoostByAttributeWithHealBrick(List<AttributeType> attribute, float hpFactor, float attackFactor, float recoverFactor, float healFactor)
    {
        _attribute = attribute;
        _hpFactor = hpFactor;
        _attackFactor = attackFactor;
        _recoverFactor = recoverFactor;
        _healFactor = healFactor;
    }

    public override void SetStat()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null && _attribute != null && _attribute.Contains(teammate.Attribute))
            {
                // Member type 0 writes leader factors; any other type writes partner factors here,
                // whereas OnStartDrag writes partner attack only for Ally.
                if (teamMemberType == 0)
                {
                    GlobalStatus.CharHpRatioFactorFromLeader[i] = _hpFactor;
                    GlobalStatus.CharRecoverRatioFactorFromLeader[i] = _recoverFactor;
                }
                else
                {
                    GlobalStatus.CharHpRatioFactorFromPartner[i] = _hpFactor;
                    GlobalStatus.CharRecoverRatioFactorFromPartner[i] = _recoverFactor;
                }
            }
        }
    }

    public override void OnEnter()
    {
        AttackController.GetInstance().AssignBlockEvent += OnAssignBlock;
    }

    public override void OnExit()
    {
        // Must pair with OnEnter so the handler is not left on the controller.
        AttackController.GetInstance().AssignBlockEvent -= OnAssignBlock;
    }

    public override void OnStartRound()
    {
        _healAmount = 0;
    }

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null && _attribute != null && _attribute.Contains(teammate.Attribute))
            {
                if (teamMemberType == 0) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
            }
        }
    }

    private void OnAssignBlock(object sender, AssignBlockEventArgs e)
    {
        if (e.mainBlockType == BlockType.Heart && e.mainBlockCount >= 3)
        {
            // With healFactor 0.5 and owner recovery 301, this adds RoundUp(150.5) = 151.
            _healAmount += GameMaths.RoundUp(_healFactor * owner.Recovery);
        }
    }

    public override void OnEnemySkillEnd()
    {
        // A dead team gets no heal; the pool is kept until the next round start.
        if (!TeamController.GetInstance().IsDead())
        {
            TeamController.GetInstance().AssignAutoHeal(_healAmount);
        }
    }
}
