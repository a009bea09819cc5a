/*
 * Leader skill that trades team HP for attack on chosen races. SetStat writes a reduced HP
 * multiplier for every occupied slot, and OnStartDrag writes a flat attack factor only for
 * teammates whose race is listed. Both write to the leader or partner table, depending on
 * teamMemberType.
 */
using AntiCheatTools.ProtectedTypes;
using System.Collections.Generic;

public class LS_BoostByRaceAndHpReduction : BaseLeaderSkill
{
    floatProtected _attackFactor;
    floatProtected _hpFactor;

    public LS_BoostByRaceAndHpReduction(float attackFactor, float hpFactor)
    {
        _attackFactor = attackFactor;
        // Stored as the remaining fraction: an hpFactor of 0.3 gives an HP multiplier of 0.7.
        _hpFactor = 1 - hpFactor;
    }

    /// <summary>
    /// The list starts empty, so with the two-argument constructor no race matches and no attack
    /// factor is written.
    /// </summary>
    List<RacialType> racialType = new List<RacialType>();
    public LS_BoostByRaceAndHpReduction(float attackFactor, float hpFactor, List<RacialType> racialType) : this(attackFactor, hpFactor)
    {
        this.racialType = racialType;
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
            if (tm != null)
            {
                if (teamMemberType == TeamMemberType.FullPlayerLeader)
                {
                    // A slot whose race is not listed keeps whatever factor the table already
                    // holds.
                    if (racialType.Contains(tm.Race)) GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                }
                else if (teamMemberType == TeamMemberType.Ally)
                {
                    if (racialType.Contains(tm.Race)) GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
                }
            }
        }
    }
}
