/*
 * Applies an HP multiplier and an attack multiplier to the team. SetStat writes the HP factor for
 * every occupied slot. OnStartDrag writes the attack factor for occupied slots, limited to the
 * listed attributes when a list was given.
 */
using AntiCheatTools.ProtectedTypes;
using System.Collections.Generic;

public class LS_BoostByHpReduction : BaseLeaderSkill
{
    floatProtected _attackFactor;
    floatProtected _hpFactor;

    public LS_BoostByHpReduction(float attackFactor, float hpFactor)
    {
        _attackFactor = attackFactor;
        // The argument is the share of HP taken away, so the stored multiplier is its complement:
        // 0.3 becomes 0.7.
        _hpFactor = 1 - hpFactor;
    }

    /// <summary>
    /// Stays null when the two-argument constructor is used, and then every occupied slot gets the
    /// attack factor.
    /// </summary>
    List<AttributeType> attributeType;
    public LS_BoostByHpReduction(float attackFactor, float hpFactor, List<AttributeType> attributeType) : this(attackFactor, hpFactor)
    {
        this.attributeType = attributeType;
    }

    public override void SetStat()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.CharHpRatioFactorFromLeader[i] = _hpFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.CharHpRatioFactorFromPartner[i] = _hpFactor;
            }
        }
    }

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null && (attributeType == null || attributeType.Contains(tm.Attribute)))
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
            }
        }
    }
}
