/*
 * Leader skill that pairs a recovery multiplier with an attack boost. SetStat writes the recover
 * factor for every occupied slot, and OnStartDrag writes the attack factor for teammates whose
 * attribute is listed. The leader or partner table is chosen by teamMemberType, and other member
 * types write nothing.
 */
using AntiCheatTools.ProtectedTypes;
using System.Collections.Generic;

public class LS_BoostByRecoverReduction : BaseLeaderSkill
{
    floatProtected _attackFactor;
    floatProtected _recoverFactor;

    public LS_BoostByRecoverReduction(float attackFactor, float recoverFactor)
    {
        _attackFactor = attackFactor;
        // Kept exactly as passed, not converted to 1 minus the argument, so 0.5 is written to the
        // table as 0.5.
        _recoverFactor = recoverFactor;
    }

    /// <summary>
    /// Null when the skill is built with the two-argument constructor, which makes OnStartDrag
    /// boost every occupied slot.
    /// </summary>
    List<AttributeType> attributeType;
    public LS_BoostByRecoverReduction(float attackFactor, float recoverFactor, List<AttributeType> attributeType) : this(attackFactor, recoverFactor)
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
                if (teamMemberType == TeamMemberType.FullPlayerLeader) GlobalStatus.CharRecoverRatioFactorFromLeader[i] = _recoverFactor;
                else if (teamMemberType == TeamMemberType.Ally) GlobalStatus.CharRecoverRatioFactorFromPartner[i] = _recoverFactor;
            }
        }
    }

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData tm = TeamController.GetInstance().GetTeammate(i);
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader)
                {
                    if (attributeType == null || attributeType.Contains(tm.Attribute)) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                }
                else if (teamMemberType == TeamMemberType.Ally)
                {
                    if (attributeType == null || attributeType.Contains(tm.Attribute)) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
                }
            }
        }
    }
}
