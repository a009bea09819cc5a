/*
 * Boosts team members whose race is in the given list. SetStat writes HP and recovery factors for
 * matching occupied slots, and OnStartDrag writes the attack factor for the same slots. Slots of
 * other races, and every slot when the race list is null, are left as they were in the arrays.
 */
using System.Collections.Generic;
using ProtectedTypes = AntiCheatTools.ProtectedTypes;

public class LS_BoostByRace : BaseLeaderSkill
{
    /// <summary>
    /// Qualifying races, checked against each teammate's Race.
    /// </summary>
    private List<RacialType> _race;

    private ProtectedTypes.floatProtected _hpFactor;
    private ProtectedTypes.floatProtected _attackFactor;
    private ProtectedTypes.floatProtected _recoverFactor;

    public LS_BoostByRace(List<RacialType> race, float hpFactor, float attackFactor, float recoverFactor)
    {
        _race = race;

        _hpFactor = new ProtectedTypes.floatProtected(hpFactor);
        _attackFactor = new ProtectedTypes.floatProtected(attackFactor);
        _recoverFactor = new ProtectedTypes.floatProtected(recoverFactor);
    }

    public override void SetStat()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null && _race != null && _race.Contains(teammate.Race))
            {
                // A member type of 0 writes the leader arrays, and any other value writes the
                // partner arrays. OnStartDrag instead writes only for 0 or Ally.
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

    public override void OnStartDrag()
    {
        for (int i = 0; i < 6; i++)
        {
            TeammateData teammate = TeamController.GetInstance().GetTeammate(i);
            if (teammate != null && _race != null && _race.Contains(teammate.Race))
            {
                if (teamMemberType == 0)
                {
                    GlobalStatus.BaseCharAttackRatioFactorFromLeader[i] = _attackFactor;
                }
                else if (teamMemberType == TeamMemberType.Ally)
                {
                    GlobalStatus.BaseCharAttackRatioFactorFromPartner[i] = _attackFactor;
                }
            }
        }
    }
}
