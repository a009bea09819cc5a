/*
 * Leader skill that scales attack by the variety on the team. At drag start it collects the
 * distinct attributes of occupied slots, leaving out Nihility. It then gives every occupied slot
 * an attack factor of 1 plus that count times the per-attribute bonus.
 */
using AntiCheatTools.ProtectedTypes;

using System.Collections.Generic;

public class LS_BoostByTeammateAttribute : BaseLeaderSkill
{
    AttributeType _element;
    floatProtected _attackFactor;

    public LS_BoostByTeammateAttribute(float attackFactor)
    {
        _attackFactor = attackFactor;
    }

    public override void OnStartDrag()
    {
        int count = 0;
        List<AttributeType> list = new List<AttributeType>();
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (tm.Attribute != AttributeType.Nihility && !list.Contains(tm.Attribute)) list.Add(tm.Attribute);
            }
        }
        // For example, attributes A, A, B and Nihility count as 2, so with a bonus of 0.25 each
        // slot gets 1 + 2 × 0.25 = 1.5.
        count = list.Count;

        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = 1 + (count * _attackFactor);
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = 1 + (count * _attackFactor);
            }
        }
    }
}
